/*
 * Drives the overview display of a scope view. It keeps a list of Channels, binds the scope client
 * channel of each acquisition interpreter in an enabled channel to a ScopeClient display group,
 * sizes that group from the record time and resolution, and hands incoming display frames to the
 * enabled channels. Connect creates the group; until then, binding, width and display calls return
 * without effect. Channel, enabled and acquisition change events keep the bindings in step and
 * trigger a refetch through GetDisplay. While SuspendGetData is set, width and display requests
 * only set a pending flag, and clearing it performs one catch-up refresh.
 */
using System;
using System.Collections.ObjectModel;
using TwinCAT.Measurement.ProjectBase;
using System.ComponentModel;
using TwinCAT.Measurement.Scope.API.Properties;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Linq;
using Communications = TwinCAT.Scope2.Communications;
using ScopeClient = TwinCAT.Scope2.ScopeClient;

namespace TwinCAT.Measurement.Scope.API.Model
{
	public partial class OverviewChart : OverviewBase
	{
		#region Constructors
		/// <summary>
		/// Going through the Resolution setter changes 0 to 100 and appends an undo command. It
		/// also calls OnResolutionChanged, whose width and display calls return early because there
		/// is no record time source yet and the overview is not visible.
		/// </summary>
		public OverviewChart()
			: base()
		{
			this.Resolution = 100u;
		}
		public OverviewChart(OverviewChart iCont)
			: base(iCont)
		{ }
		#endregion

		#region event - public event SourceIDChanged
		/// <summary>
		///  occurs when SourceID has changed. 
		/// </summary>
		public event EventHandler SourceIDChanged;
		#endregion
		#region public property - public SourceID
		[Browsable (false)]
		public int SourceID
		{
			// Reports the display group's client handle, or -1 while disconnected; this value is
			// passed with every overview frame as the source identifier.
			get
			{
				if (this.DisplayGroupOverview != null)
					return this.DisplayGroupOverview.ClientHandle;
				else
					return -1;
			}
		}
		#endregion

		private ScopeClient.DisplayGroup _DisplayGroupOverview;

		internal ScopeClient.DisplayGroup DisplayGroupOverview
		{
			get { return this._DisplayGroupOverview; }
			set 
			{
				// The old group is detached from DisplayEvent before the switch so it stops
				// delivering frames here; SourceIDChanged fires even when the new value is null.
				if (this._DisplayGroupOverview != value)
				{
					if (this.DisplayGroupOverview != null)
						this.OnBeforeDisplayGroupOverviewChanged();
					this._DisplayGroupOverview = value;
					this.OnDisplayGroupOverviewChanged();
				}
			}
		}

		#region private method - private void OnBeforeDisplayGroupOverviewChanged()
		/// <summary>
		/// Detaches from the display event of the current display group. 
		/// </summary>
		private void OnBeforeDisplayGroupOverviewChanged()
		{
			this.DisplayGroupOverview.DisplayEvent -= DisplayGroupOverview_DisplayEvent;
		}
		#endregion
		#region private method - private void OnDisplayGroupOverviewChanged()
		/// <summary>
		/// Attaches to the display event of the new display group and raises the SourceIDChanged event. 
		/// </summary>
		private void OnDisplayGroupOverviewChanged()
		{
			if (this.DisplayGroupOverview != null)
				this.DisplayGroupOverview.DisplayEvent += this.DisplayGroupOverview_DisplayEvent;
			if (this.SourceIDChanged != null)
				this.SourceIDChanged(this, EventArgs.Empty);
		}
		#endregion

		#region public property - public InvertedTimeAxis
		[RefreshProperties(RefreshProperties.All)]
		[Browsable(false)]
		[XmlIgnore]
		public bool InvertedTimeAxis
		{
			get
			{
				return this._InvertedTimeAxis;
			}
			set
			{
				if (this._InvertedTimeAxis != value)
				{
					MeasurementCommand com = new MeasurementCommand(string.Format("{0}.InvertedTimeAxis <{1}->{2}>", this.Title, value, _InvertedTimeAxis), Namespace);
					if (this.OnInvertedTimeAxisValidating(value))
					{
						com.PreValue = this._InvertedTimeAxis;
						com.SetValue = value;
						com.UndoAction = new Action<object>(preVal =>
						{
							this.OnBeforeInvertedTimeAxisChanged();
							this._InvertedTimeAxis = (bool)preVal;
							this.OnInvertedTimeAxisChanged();
						});
						com.RedoAction = new Action<object>(setVal =>
						{
							this.OnBeforeInvertedTimeAxisChanged();
							this._InvertedTimeAxis = (bool)setVal;
							this.OnInvertedTimeAxisChanged();
						});
						this.OnBeforeInvertedTimeAxisChanged();
						this._InvertedTimeAxis = value;
						this.OnInvertedTimeAxisChanged();
						UndoRedoManager.Instance.Append(com);
					}
				}
			}
		}
		#region protected internal property - OnInvertedTimeAxisValidating
		/// <summary> 
		/// Raises the InvertedTimeAxisValidating event and determines the outcome. 
		/// </summary>
		protected internal virtual bool OnInvertedTimeAxisValidating(bool value)
		{
			ValidatingEventArgs e = new ValidatingEventArgs(value);
			if (InvertedTimeAxisValidating != null)
				InvertedTimeAxisValidating(this, e);
			return !e.Cancel;
		}
		/// <summary> 
		/// Fires when the value is changing, allows to check the new value and cancel. 
		/// </summary>
		public event EventHandler<ValidatingEventArgs> InvertedTimeAxisValidating;
		#endregion
		#region protected internal property - OnBeforeInvertedTimeAxisChanged
		/// <summary>
		/// Raises the PropertyChanging notification for InvertedTimeAxis. 
		/// </summary>
		protected internal virtual void OnBeforeInvertedTimeAxisChanged()
		{

			this.RaisePropertyChanging("InvertedTimeAxis");
		}
		#endregion
		#region protected internal property - protected internal virtual void OnInvertedTimeAxisChanged()
		/// <summary> 
		/// Raises the InvertedTimeAxisChanged event. 
		/// </summary>
		protected internal virtual void OnInvertedTimeAxisChanged()
		{
			if (InvertedTimeAxisChanged != null)
				InvertedTimeAxisChanged(this, EventArgs.Empty);
			// Passes false to RaisePropertyChanged where ForeColor and StartTime pass true; what
			// the flag does is decided in the base class.
			RaisePropertyChanged("InvertedTimeAxis", false);
		}
		/// <summary> 
		/// Informs all listeners that the value has changed. 
		/// </summary>
		public event EventHandler InvertedTimeAxisChanged;
		#endregion
		#endregion
		// end property

		#region public property - public Resolution
		[Browsable(false)]
		[ReadOnly(true)]
		[RefreshProperties(RefreshProperties.All)]
		[ResourceDisplayName("OverviewChart.Resolution")]
		[ResourceDescription("OverviewChart.Resolution")]
		[ResourceCategory("Common")]
		[XmlIgnore]
		public uint Resolution
		{
			get
			{
				return this._resolution;
			}
			set
			{
				if (this._resolution != value)
				{
					MeasurementCommand com = new MeasurementCommand(string.Format("{0}.Resolution <{1}->{2}>", this.Title, value, _resolution), Namespace);
					if (this.OnResolutionValidating(value))
					{
						com.PreValue = this._resolution;
						com.SetValue = value;
						com.UndoAction = new Action<object>(preVal =>
						{
							this.OnBeforeResolutionChanged();
							this._resolution = (uint)preVal;
							this.OnResolutionChanged();
						});
						com.RedoAction = new Action<object>(setVal =>
						{
							this.OnBeforeResolutionChanged();
							this._resolution = (uint)setVal;
							this.OnResolutionChanged();
						});
						this.OnBeforeResolutionChanged();
						this._resolution = value;
						this.OnResolutionChanged();
						UndoRedoManager.Instance.Append(com);
					}
				}
			}
		}
		#region protected internal property - OnResolutionValidating
		/// <summary> 
		/// Raises the ResolutionValidating event and determines the outcome. 
		/// </summary>
		protected internal virtual bool OnResolutionValidating(uint value)
		{
			ValidatingEventArgs e = new ValidatingEventArgs(value);
			if (ResolutionValidating != null)
				ResolutionValidating(this, e);
			return !e.Cancel;
		}
		/// <summary> 
		/// Fires when the value is changing, allows to check the new value and cancel. 
		/// </summary>
		public event EventHandler<ValidatingEventArgs> ResolutionValidating;
		#endregion
		#region protected internal property - OnBeforeResolutionChanged
		/// <summary>
		/// Raises the PropertyChanging notification for Resolution. 
		/// </summary>
		protected internal virtual void OnBeforeResolutionChanged()
		{

			this.RaisePropertyChanging("Resolution");
		}
		#endregion
		#region protected internal property - protected internal virtual void OnResolutionChanged()
		/// <summary> 
		/// Raises the ResolutionChanged event. 
		/// </summary>
		protected internal virtual void OnResolutionChanged()
		{
            // Width is recalculated before the refetch so GetDisplay requests data at the new
            // resolution. Both calls also run on undo and redo, and while SuspendGetData is on
            // they defer to the pending flag.
            this.SetDisplayWidth();
			this.GetDisplay();

			if (ResolutionChanged != null)
				ResolutionChanged(this, EventArgs.Empty);
			RaisePropertyChanged("Resolution", false);
		}
		/// <summary> 
		/// Informs all listeners that the value has changed. 
		/// </summary>
		public event EventHandler ResolutionChanged;
		#endregion
		#endregion
		// end property

		#region public property - public StartTime
		[RefreshProperties(RefreshProperties.All)]
		[ReadOnly(true)]
		[Browsable(false)]
		[Visible(false)]
		[XmlIgnore]
		public long StartTime
		{
			get
			{
				return this._StartTime;
			}
			set
			{
				// StartTime is the left edge of the window handed to each channel with overview
				// data. Changing it triggers no refetch; only frames delivered afterwards use the
				// new window.
				if (this._StartTime != value)
				{
					MeasurementCommand com = new MeasurementCommand(string.Format("{0}.StartTime <{1}->{2}>", this.Title, value, _StartTime), Namespace);
					if (this.OnStartTimeValidating(value))
					{
						com.PreValue = this._StartTime;
						com.SetValue = value;
						com.UndoAction = new Action<object>(preVal =>
						{
							this.OnBeforeStartTimeChanged();
							this._StartTime = (long)preVal;
							this.OnStartTimeChanged();
						});
						com.RedoAction = new Action<object>(setVal =>
						{
							this.OnBeforeStartTimeChanged();
							this._StartTime = (long)setVal;
							this.OnStartTimeChanged();
						});
						this.OnBeforeStartTimeChanged();
						this._StartTime = value;
						this.OnStartTimeChanged();
						UndoRedoManager.Instance.Append(com);
					}
				}
			}
		}
		#region protected internal property - OnStartTimeValidating
		/// <summary> 
		/// Raises the StartTimeValidating event and determines the outcome. 
		/// </summary>
		protected internal virtual bool OnStartTimeValidating(long value)
		{
			ValidatingEventArgs e = new ValidatingEventArgs(value);
			if (StartTimeValidating != null)
				StartTimeValidating(this, e);
			return !e.Cancel;
		}
		/// <summary> 
		/// Fires when the value is changing, allows to check the new value and cancel. 
		/// </summary>
		public event EventHandler<ValidatingEventArgs> StartTimeValidating;
		#endregion
		#region protected internal property - OnBeforeStartTimeChanged
		/// <summary>
		/// Raises the PropertyChanging notification for StartTime. 
		/// </summary>
		protected internal virtual void OnBeforeStartTimeChanged()
		{

			this.RaisePropertyChanging("StartTime");
		}
		#endregion
		#region protected internal property - protected internal virtual void OnStartTimeChanged()
		/// <summary> 
		/// Raises the StartTimeChanged event. 
		/// </summary>
		protected internal virtual void OnStartTimeChanged()
		{
			if (StartTimeChanged != null)
				StartTimeChanged(this, EventArgs.Empty);
			RaisePropertyChanged("StartTime", true);
		}
		/// <summary> 
		/// Informs all listeners that the value has changed. 
		/// </summary>
		public event EventHandler StartTimeChanged;
		#endregion
		#endregion
		// end property

		#region internal variables - suspend state
		protected internal bool _RefreshAfterSuspend;
		/// <summary>
		/// The _RefreshAfterSuspend field above records a width or display request made while this
		/// flag was set.
		/// </summary>
		private bool _SuspendGetData;
		#endregion

		#region public property - public SuspendGetData 
		[Browsable(false)]
		[XmlIgnore]
		public bool SuspendGetData
		{
			get
			{
				return this._SuspendGetData;
			}
			set
			{
				if (this._SuspendGetData != value)
				{
					this._SuspendGetData = value;

					// Turning suspension on discards any stale pending flag. Turning it off runs
					// one SetDisplayWidth and GetDisplay, but only if a request arrived meanwhile;
					// since the field is already false, those calls do the work instead of setting
					// the flag again.
					if (this._SuspendGetData)
						this._RefreshAfterSuspend = false;
					else
						if (this._RefreshAfterSuspend)
                        {
                            this.SetDisplayWidth();
                            this.GetDisplay();
                            this._RefreshAfterSuspend = false;
						}
				}
			}
		}
		#endregion
		// end property

		#region private collection - private List<Channel>
		private List<Channel> _Channels = new List<Channel>();

		#region public property - public Channels
		[Browsable(false)]
		[XmlIgnore]
		public ReadOnlyCollection<Channel> Channels
		{
			// AsReadOnly wraps the live list, so the returned collection reflects later AddChannel
			// and RemoveChannel calls but cannot modify the list.
			get { return this._Channels.AsReadOnly(); }
		}
		#endregion
		// end property
		#endregion

		#region event - public event DisplayFrameEnded
		/// <summary>
		/// Occurs when a display frame has been processed. 
		/// </summary>
		public event EventHandler DisplayFrameEnded;
		#endregion

		#region private property - protected void BindAcquisitionInterpreter(AcquisitionInterpreter acquisitionInterpreter)
		/// <summary>
		/// Binds only when connected and the interpreter has an acquisition with a scope client
		/// channel. The SetDisplayWidth parameter lets BindChannels skip the per-interpreter width
		/// update and recalculate once at the end.
		/// </summary>
		private void BindAcquisitionInterpreter(AcquisitionInterpreter acquisitionInterpreter, bool SetDisplayWidth = true)
		{
			if (this.DisplayGroupOverview != null)
				if (acquisitionInterpreter.Acquisition?.ScopeClientChannel != null)
				{
					this.DisplayGroupOverview.BindChannel(new ScopeClient.ClientChannel[] { acquisitionInterpreter.Acquisition.ScopeClientChannel });
					if (SetDisplayWidth)
						this.SetDisplayWidth();
				}
		}
		#endregion
		#region private property - protected void UnbindAcquistionInterpreter(AcquisitionInterpreter acquisitionInterpreter)
		/// <summary>
		/// Needs the acquisition's ScopeClientChannel to still be present, which is why the
		/// BeforeAcquisitionChanged handler calls this before the acquisition is swapped.
		/// </summary>
		private void UnbindAcquistionInterpreter(AcquisitionInterpreter acquisitionInterpreter, bool SetDisplayWidth = true)
		{
			if (this.DisplayGroupOverview != null)
				if (acquisitionInterpreter.Acquisition?.ScopeClientChannel != null)
				{
					this.DisplayGroupOverview.UnbindChannel(new ScopeClient.ClientChannel[] { acquisitionInterpreter.Acquisition.ScopeClientChannel }, -1);
					if (SetDisplayWidth)
						this.SetDisplayWidth();
				}
		}
		#endregion
		#region private property - void SetDisplayWidth()
		private void SetDisplayWidth()
		{
			if (GetRecordTime != null && DisplayGroupOverview != null)
                if(this.SuspendGetData)
                    this._RefreshAfterSuspend = true;
                else
                {
					// Resolution is raised to at least 100: a value of 50 becomes 100, while 250
					// is passed unchanged.
					uint res = this.Resolution < 100 ? (uint)100 : this.Resolution;
					// Historical or Present acquisitions on an enabled channel select the
					// historical width call; otherwise the live width call is used, both with the
					// current record time.
					if (!this.ContainsHistorical())
						this.DisplayGroupOverview.SetDisplayWidth(GetRecordTime(), res);
					else
						this.DisplayGroupOverview.SetDisplayWidthHistorical(this.GetRecordTime(), res);
				}
		}
		#endregion

		#region private property - Channel FindChannel(AcquisitionInterpreter ai)
		/// <summary> 
		/// searches for the particular Channel object in the list of channels. 
		/// </summary>
		private Channel FindChannel(AcquisitionInterpreter ai)
		{
			// Returns the first channel that contains the interpreter, or null when none does;
			// callers use ?.Enabled so a missing channel counts as disabled.
			return this._Channels.FirstOrDefault(x => x.Contains(ai, false));
		}
		#endregion

		#region private property - void AcquisitionInterpreterAdded(AcquisitionInterpreter acquisitionInterpreter, Channel channel)
		/// <summary>
		/// The acquisition event subscriptions stay in place across Enabled changes, and the
		/// handlers check Enabled again; only the initial binding depends on it here.
		/// </summary>
		private void AcquisitionInterpreterAdded(AcquisitionInterpreter acquisitionInterpreter, Channel channel)
		{
			acquisitionInterpreter.BeforeAcquisitionChanged += AcquisitionInterpreter_BeforeAcquisitionChanged;
			acquisitionInterpreter.AcquisitionChanged += AcquisitionInterpreter_AcquisitionChanged;
			if (channel.Enabled)
				this.BindAcquisitionInterpreter(acquisitionInterpreter);
		}
		#endregion
		#region private property - void AcquisitionInterpreterRemoved(AcquisitionInterpreter acquisitionInterpreter, Channel channel)
		/// <summary>
		/// Unbinds under the same Enabled condition under which AcquisitionInterpreterAdded bound
		/// the interpreter.
		/// </summary>
		private void AcquisitionInterpreterRemoved(AcquisitionInterpreter acquisitionInterpreter, Channel channel)
		{
			acquisitionInterpreter.BeforeAcquisitionChanged -= AcquisitionInterpreter_BeforeAcquisitionChanged;
			acquisitionInterpreter.AcquisitionChanged -= AcquisitionInterpreter_AcquisitionChanged;
			if (channel.Enabled)
				this.UnbindAcquistionInterpreter(acquisitionInterpreter);
		}
		#endregion
		#region private property - bool ContainsHistorical()
		/// <summary>
		/// Returns true at the first enabled channel holding an interpreter whose acquisition's
		/// time context is Historical or Present. Interpreters without an acquisition are skipped,
		/// and an empty channel list gives false.
		/// </summary>
		private bool ContainsHistorical()
		{
			IEnumerable<Channel> chns = _Channels.Where(x => x.Enabled);
			foreach (Channel chn in chns)
			{
				IEnumerable<AcquisitionInterpreter> aqis = chn.SubMember.OfType<AcquisitionInterpreter>().Where(x => x.Acquisition != null);
				foreach (AcquisitionInterpreter aqi in aqis)
					if (aqi.Acquisition.DataAccess.TimeContext == Communications.DataAccessMode.TimeContextType.Historical || aqi.Acquisition.DataAccess.TimeContext == Communications.DataAccessMode.TimeContextType.Present)
						return true;
			}
			return false;
		}
		#endregion
		#region event - public event ChannelAdded
		/// <summary>
		/// occurs when a channel has been added to this overview. 
		/// </summary>
		public event EventHandler<Channel> ChannelAdded;
		#endregion

		#region event - public event ChannelRemoved
		/// <summary>
		/// occurs when a channel has been removed from this overview. 
		/// </summary>
		public event EventHandler<Channel> ChannelRemoved;
		#endregion

		/// <summary>
		/// Supplies the width added to StartTime for the end of each frame's window.
		/// DisplayGroupOverview_DisplayEvent calls it without a null check, so it must be assigned
		/// before the group delivers frames.
		/// </summary>
		public delegate long delGetDisplayWidth();

		#region public property - public GetDisplayWidth
		[XmlIgnore]
		[Browsable(false)]
		internal delGetDisplayWidth GetDisplayWidth { get; set; }
		#endregion
		// end property

		#region public property - public GetRecordTime
		[XmlIgnore]
		[Browsable(false)]
		public Chart.delRecordTime GetRecordTime { get; set; }
		#endregion
		// end property

		#region public property - public Markers
		private List<TimeMarker> _Markers = new List<TimeMarker>();

		#region internal property - internal void AddMarker(TimeMarker timeMarker)
		/// <summary>
		/// Adds a time marker to this overview. 
		/// </summary>
		internal void AddMarker(TimeMarker timeMarker)
		{
			// Duplicates are ignored, and MarkerAdded fires only when the list actually grows.
			if (!this._Markers.Contains(timeMarker))
			{
				this._Markers.Add(timeMarker);
				if (MarkerAdded != null)
					MarkerAdded(this, timeMarker);
			}
		}
		#endregion
		#region event - public event MarkerAdded
		/// <summary>
		///  occurs when a time marker has been added to this overview. 
		/// </summary>
		public event EventHandler<TimeMarker> MarkerAdded;
		#endregion
		#region internal property - internal void RemoveMarker(TimeMarker timeMarker)
		internal void RemoveMarker(TimeMarker timeMarker)
		{
			// MarkerRemoved fires only for a marker that was present.
			if (this._Markers.Contains(timeMarker))
			{
				this._Markers.Remove(timeMarker);
				if (MarkerRemoved != null)
					MarkerRemoved(this, timeMarker);
			}
		}
		#endregion
		#region event - public event MarkerRemoved
		/// <summary>
		///  occurs when a time marker has been removed from this overview. 
		/// </summary>
		public event EventHandler<TimeMarker> MarkerRemoved;
		#endregion
		#region public property - public Markers
		[Browsable(false)]
		[XmlIgnore]
		public ReadOnlyCollection<TimeMarker> Markers
		{
			get { return this._Markers.AsReadOnly(); }
		}
		#endregion
		#endregion

		#region internal method - internal void UpdateRecordTime(long RecordTime)
		/// <summary>
		/// Only forwards the value to RecordTimeChanged subscribers; the display group and width
		/// are left untouched.
		/// </summary>
		internal void UpdateRecordTime(long RecordTime)
		{
			if (this.RecordTimeChanged != null)
				RecordTimeChanged(this, RecordTime);
		}
		#endregion
		#region public property - public event RecordTimeChanged
		public event EventHandler<long> RecordTimeChanged;
		#endregion

		/// <summary>
		/// Starts the live display of the overview's group while the overview is shown.
		/// </summary>
		public void StartDisplay()
		{
			// Does nothing while the overview is hidden or disconnected. The width is set first so
			// the group starts with the current record time and resolution.
			if (this.OverviewVisible && DisplayGroupOverview != null)
			{
				this.SetDisplayWidth();
				DisplayGroupOverview.StartDisplay();
			}
		}

		#region public methodes - public void StopDisplay()
		public void StopDisplay()
		{
			// Stops only in the Record state; in every other state the call is ignored.
			if (DisplayGroupOverview != null && ScopeState == ScopeViewState.Record)
				DisplayGroupOverview.StopDisplay();
		}
		#endregion

		#region public methodes - public void GetDisplay()
		/// <summary>
		/// Acts only when visible and connected. In states ordered at or after Running, it fetches
		/// a full display unless suspension defers that to the pending flag. In earlier states, it
		/// starts the live display if the group is not already live.
		/// </summary>
		public void GetDisplay()
		{
			if (this.OverviewVisible)
				if (DisplayGroupOverview != null)
					if (this.ScopeState >= ScopeViewState.Running)
                        if (this._SuspendGetData)
                           this._RefreshAfterSuspend = true;
                        else
                        {
                            // The width is set first so the fetch covers the current record time,
                            // and the live display is stopped and moved to the record start so
                            // fetched frames begin at the start of the recording.
                            this.SetDisplayWidth();
                            this.DisplayGroupOverview.StopDisplay();
                            this.DisplayGroupOverview.Goto(this.DisplayGroupOverview.RecordStartTime, false);

                            this.DisplayGroupOverview.GetDisplay();
                        }
					else
						if (!DisplayGroupOverview.Live)
						this.StartDisplay();
		}
		#endregion

		#region private property - void AcquisitionInterpreter_BeforeAcquisitionChanged(object sender, EventArgs e)
		/// <summary> 
		/// Notifies from AcquisitionInterpreter that Acquisition will change. 
		/// </summary>
		private void AcquisitionInterpreter_BeforeAcquisitionChanged(object sender, EventArgs e)
		{
			// Stops the display and unbinds while the interpreter still holds its old acquisition,
			// so the old scope client channel is the one removed; disabled or untracked channels
			// are skipped.
			if (this.DisplayGroupOverview != null)
			{
				AcquisitionInterpreter acquisitionInterpreter = sender as AcquisitionInterpreter;
				if (acquisitionInterpreter != null)
					if (this.FindChannel(acquisitionInterpreter)?.Enabled == true)
                        {
						this.DisplayGroupOverview.StopDisplay();
						this.UnbindAcquistionInterpreter(acquisitionInterpreter);
					}
			}
		}
		#endregion
		#region private property - void AcquisitionInterpreter_AcquisitionChanged(object sender, EventArgs e)
		/// <summary> 
		/// Notifies from AcquisitionInterpreter that Acquisition is changed. 
		/// </summary>
		private void AcquisitionInterpreter_AcquisitionChanged(object sender, EventArgs e)
		{
			// After the swap, the new acquisition's channel is bound and the display refetched.
			// The group is not tested here because binding and GetDisplay each check it.
			AcquisitionInterpreter acquisitionInterpreter = sender as AcquisitionInterpreter;
			if (acquisitionInterpreter != null)
				if (this.FindChannel(acquisitionInterpreter)?.Enabled == true)
                    {
					this.BindAcquisitionInterpreter(acquisitionInterpreter);
					this.GetDisplay();
				}
		}
		#endregion
		#region private property - void Channel_SubMemberContentChanged(object sender, ContentChangedArgs<MeasurementMemberBase> e)
		private void Channel_SubMemberContentChanged(object sender, ContentChangedArgs<MeasurementMemberBase> e)
		{
			// Additions are processed before removals. Only additions trigger a refetch; removals
			// just unbind, which for enabled channels recalculates the width.
			Channel channel = sender as Channel;
			if (channel != null)
			{
				bool flag = false;
				IEnumerable<AcquisitionInterpreter> added = e.Added.OfType<AcquisitionInterpreter>();
				foreach (AcquisitionInterpreter a in added)
				{
					this.AcquisitionInterpreterAdded(a, channel);
					flag = true;
				}

				IEnumerable<AcquisitionInterpreter> removed = e.Removed.OfType<AcquisitionInterpreter>();
				foreach (AcquisitionInterpreter s in removed)
					this.AcquisitionInterpreterRemoved(s, channel);

				if (flag)
					this.GetDisplay();
			}
		}
		#endregion
		#region private property - void Channel_EnabeldChanged(object sender, EventArgs e)
		private void Channel_EnabeldChanged(object sender, EventArgs e)
		{
			// Each interpreter is bound or unbound according to the channel's new Enabled value,
			// with the width recalculated after each one; the display is then refetched once.
			if (this.DisplayGroupOverview != null)
			{
				Channel channel = sender as Channel;
				if (channel != null)
				{
					IEnumerable<AcquisitionInterpreter> ais = channel.SubMember.OfType<AcquisitionInterpreter>();
					foreach (AcquisitionInterpreter ai in ais)
						if (channel.Enabled)
							this.BindAcquisitionInterpreter(ai);
						else
							this.UnbindAcquistionInterpreter(ai);
					this.GetDisplay();
				}
			}
		}
		#endregion
		#region private property - void DisplayGroupOverview_DisplayEvent(object sender, DisplayFrameEventArgs e)
		private void DisplayGroupOverview_DisplayEvent(object sender, ScopeClient.DisplayFrameEventArgs e)
		{
			// Frames that only refresh time are ignored entirely, and DisplayFrameEnded is not
			// raised for them.
			if (!e.RefreshTimeOnly)
			{
				// Every enabled channel receives each ChannelFrame of the event with the window
				// StartTime to StartTime plus GetDisplayWidth(); for StartTime 1000 and a width of
				// 500 that is 1000 to 1500. Direction follows e.Forward, and ClearDisplay is
				// passed through.
				foreach (Channel chn in this._Channels.Where(x => x.Enabled))
				{
					foreach (ScopeClient.DisplayFrameEventArgs.ChannelFrame cf in e.ChannelFrames)
						chn.AddOverviewData(new AddDataYTEventArgs(cf, e.Forward ? Direction.Forward : Direction.Reverse,
							e.ClearDisplay, this.StartTime, this.StartTime + GetDisplayWidth(), SourceID));
				}

				if (this.DisplayFrameEnded != null)
					this.DisplayFrameEnded(this, EventArgs.Empty);
			}
		}
		#endregion

		/// <summary>
		/// GetDisplay runs before the base raises OverviewVisibleChanged and PropertyChanged.
		/// Becoming visible starts or refetches the display, while becoming hidden makes GetDisplay
		/// return at once.
		/// </summary>
		protected internal override void OnOverviewVisibleChanged()
		{

			this.GetDisplay();

			base.OnOverviewVisibleChanged();
		}

		internal void Connect(ScopeClient.TcAdsScopeClient Client)
		{
            // A disposed leftover group is cleared through the setter, which detaches its handler;
            // a group that is still alive causes an ApplicationException.
            if (this.DisplayGroupOverview != null)
            {
				if (this.DisplayGroupOverview.Disposed)
					this.DisplayGroupOverview = null;
				else
					throw new ApplicationException(Resource.OverviewChart_Connect_DisplayGroupOverview_already_initialized_);
			}
			// Assigning through the setter attaches DisplayEvent and raises SourceIDChanged before
			// any channel is bound; the group is told to ignore triggers.
			this.DisplayGroupOverview = Client.CreateGroup(default(Communications.scopeDisplayModes));
			this.DisplayGroupOverview.IgnoreTrigger = true;
			SetDisplayWidth();
			BindChannels();
		}

		internal void BindChannels()
		{
			// Binds the interpreters of all enabled channels with per-call width updates
			// suppressed, then recalculates the width once.
			IEnumerable<Channel> chns = _Channels.Where(x => x.Enabled);
			IEnumerable<AcquisitionInterpreter> ais = chns.SelectMany(x => x.SubMember.OfType<AcquisitionInterpreter>());
			foreach (AcquisitionInterpreter ai in ais)
				this.BindAcquisitionInterpreter(ai, false);
			this.SetDisplayWidth();
		}

		internal void Rescale()
		{
			// The historical branch passes Resolution without the minimum of 100 applied in
			// SetDisplayWidth and without checking SuspendGetData; the other branch defers to
			// SetDisplayWidth.
			if (GetRecordTime != null && DisplayGroupOverview != null)
				if (ContainsHistorical())
					DisplayGroupOverview.SetDisplayWidthHistorical(GetRecordTime(), Resolution);
				else
					SetDisplayWidth();
		}

		internal void Disconnect(ScopeClient.TcAdsScopeClient Client)
		{
			// RemoveGroup runs only when a client is given, but the group is disposed and cleared
			// in either case. Clearing it detaches DisplayEvent, raises SourceIDChanged and makes
			// SourceID -1.
			if (this.DisplayGroupOverview != null)
			{
				if (Client != null)
					Client.RemoveGroup(this.DisplayGroupOverview.ClientHandle);
				this.DisplayGroupOverview.Dispose();
				this.DisplayGroupOverview = null;
			}
		}

		/// <summary>
		/// Recalculates the width only when a record time source is set; the group and suspension
		/// checks happen inside SetDisplayWidth.
		/// </summary>
		internal void RefreshDisplayWidth()
		{
			if (this.GetRecordTime != null)
				this.SetDisplayWidth();
		}

		internal void AddChannel(Channel ch)
		{
			// Adding a known channel does nothing. The channel joins the list before its
			// interpreters are bound, so ContainsHistorical, reached through the width update,
			// already counts its acquisitions; ChannelAdded fires last.
			if (!this._Channels.Contains(ch))
			{
				ch.MemberContentChanged += this.Channel_SubMemberContentChanged;
				ch.EnabledChanged += this.Channel_EnabeldChanged;
				this._Channels.Add(ch);
				foreach (AcquisitionInterpreter ai in ch.SubMember.OfType<AcquisitionInterpreter>())
					this.AcquisitionInterpreterAdded(ai, ch);
				if (ChannelAdded != null)
					ChannelAdded(this, ch);
			}
		}

		internal void RemoveChannel(Channel ch)
		{
			// Each interpreter is unsubscribed and unbound first, then the channel's own events
			// are released and it leaves the list; ChannelRemoved fires last.
			if (this._Channels.Contains(ch))
			{
				foreach (AcquisitionInterpreter ai in ch.SubMember.OfType<AcquisitionInterpreter>())
					this.AcquisitionInterpreterRemoved(ai, ch);
				ch.MemberContentChanged -= this.Channel_SubMemberContentChanged;
				ch.EnabledChanged -= this.Channel_EnabeldChanged;
				this._Channels.Remove(ch);
				if (ChannelRemoved != null)
					ChannelRemoved(this, ch);
			}
		}

		#region Private member variables
		/// <summary>
		/// Backing fields for the undoable properties start at false and zero, and the constructor
		/// then sets the resolution to 100.
		/// </summary>
		private bool _InvertedTimeAxis;
		private uint _resolution;
		private long _StartTime;
		#endregion
	}
}
