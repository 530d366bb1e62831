using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using TwinCAT.Scope2.Communications;
using System.Diagnostics;
using TwinCAT.Scope2.Tools;

namespace TwinCAT.Scope2.ScopeClient
{
    /// <summary>
    /// Holds the display-side state of one receive group. Dispose ends the background thread that
    /// delivers display events, so a group left undisposed keeps that thread waiting.
    /// </summary>
    public class DisplayGroup : IDisposable
    {
        /// <summary>
        /// Remembers which Set* method configured the group last, so SlowDown can re-run the same
        /// one. FindDisplaySpeed also receives a historical flag when the value is
        /// SetDisplayWidthHistorical or SetFrameWidthHistorical.
        /// </summary>
        private enum DisplayConfig
        {
            SetDisplayWidth,
            SetXYDisplayWidth,
            SetArrayDisplayWidth,
            SetSingleDisplayWidth,
            SetFrameWidth,
            SetFrameWidthFrameCount,
            SetDisplayWidthHistorical,
            SetFrameWidthHistorical,
            SetFusionDisplayWidth
        };

        /// <summary>
        /// Tolerance added past the group or record end. OrderData uses it only while the client
        /// state is RECORD; NewDisplayFrameRoll clamps the live end only when it lies more than
        /// this amount past the record end.
        /// </summary>
        private const int NOTIFICATION_PUFFER_TIME = 10000000;
        /// <summary>
        /// The owning client. It supplies the client state, the record start, length and end times,
        /// and the channel list that BindChannel checks against.
        /// </summary>
        protected TcAdsScopeClient parent;
        /// <summary>
        /// Set once by AddReceiveGroup. Every request to the server (connect, order, start, stop,
        /// pick) goes through it, and its Handle filters the incoming events.
        /// </summary>
        protected ReceiveMultiGroup baseGroup;
        /// <summary>
        /// Int64.MaxValue is the "not set" marker, which makes UsedDisplayWidth fall back to
        /// DisplayWidth.
        /// </summary>
        private long _VisibleDisplayWidth = Int64.MaxValue;
        public long VisibleDisplayWidth
        {
            get { return _VisibleDisplayWidth; }
            set
            {
                if (_VisibleDisplayWidth != value)
                {
                    _VisibleDisplayWidth = value;
                }
            }
        }

        /// <summary>
        /// Width used for every window calculation. With the default marker and DisplayWidth
        /// 5,000,000 it is 5,000,000; after VisibleDisplayWidth = 1,000,000 the windows shrink to
        /// 1,000,000, while the sizes sent to the server still come from DisplayWidth.
        /// </summary>
        public long UsedDisplayWidth { get { return _VisibleDisplayWidth == Int64.MaxValue ? DisplayWidth : _VisibleDisplayWidth; } }

        /// <summary>
        /// Factor of UsedDisplayWidth kept in the buffers; BufferDisplayOverhang turns the part
        /// above 1 into a margin on each side of the window.
        /// </summary>
        public double ExpandedBuffer = 1;

        /// <summary>
        /// Point count from the last width setup. SlowDown and the Preferred_send_time setter reuse
        /// it, and UpdateMinMaxSampletime reconfigures only when it is nonzero.
        /// </summary>
        protected uint resolution;
        private Mutex displayAction;

        /// <summary>
        /// Filled by AddDisplayEvent and drained by DisplayEventCallback. Both take the
        /// collection's SyncRoot lock before touching it.
        /// </summary>
        protected Queue<DisplayFrameEventArgs> DisplayQueue;
        /// <summary>
        /// Auto-reset, so one Set wakes the dispatch thread once. That thread then drains
        /// everything queued, so several Sets collapsing into one lose no items.
        /// </summary>
        private AutoResetEvent displayQueueFilledEvent;
        private Thread DisplayEventThread;
        /// <summary>
        /// Cleared only by Dispose, which stops both loops of the dispatch thread.
        /// </summary>
        private bool alive;
        /// <summary>
        /// Fraction of the window at which SingleValue and MultiValuesArray show the current value;
        /// 1 is the right edge. The setter rejects values above 1 but checks no lower bound.
        /// </summary>
        protected double _SinglePosition = 1;

        //client status informations
        private int clientHandle;
        protected bool live;                			// client is in live mode
        protected bool connected;           			// We are connected       

		/// <summary>
		/// Only 0 and 1 are set in this class: 1 once a bound channel group has at least two
		/// channels, and 0 again when no such group is left.
		/// </summary>
		private int _CompressionMode = 0;
		/// <summary>
		/// The setter acts only on a real change, so repeated assignments do not clear the buffers
		/// again.
		/// </summary>
		private int CompressionMode
		{
			get { return _CompressionMode; }
			set {
				if (value != _CompressionMode)
				{
					_CompressionMode = value;
					OnCompressionModeChanged();
				}
			}
        }

        /// <summary>
        /// Passes the new mode to the receive group and then empties every buffer and resets BST
        /// and BET, so samples received under the old mode are not mixed with new ones.
        /// </summary>
        private void OnCompressionModeChanged()
        {
			baseGroup.CompressionMode = CompressionMode;
            ClearDisplayBuffers();
        }

		//wird verwendet um zu warten bis trigger eingetreten ist nach release
		private bool waitOnTrigger;
        /// <summary>
        /// The trigger timestamp the display waits for. OnFrameDataEvent pins the window to end
        /// here once the buffered end BET reaches it.
        /// </summary>
        protected long triggerTime;
        /// <summary>
        /// Chooses between the two stop-trigger branches of OnFrameDataEvent: false rolls the kept
        /// data up to the trigger, true clears the buffers at the trigger.
        /// </summary>
        bool clearWithTrigger_StopDisplay;
		//wenn das letze ClearWithTrigger_StartDisplay zu start wurde im vergleich zu clear zu ende
		public long LastClearWithTrigger_StartDisplay;

        //ref: TRIGGERMODE
        bool startDisplayTriggerMode;
        /// <summary>
        /// Effective time of the last start trigger (release time plus offset). OnFrameDataEvent
        /// ends start-trigger mode once FET has moved one UsedDisplayWidth past it.
        /// </summary>
        long _StartDisplayTriggerElapsed;
        /// <summary>
        /// True while a later trigger time is pending. OnStartDisplayTriggerModeChanged and the
        /// Fusion path in OnFrameDataEvent write this field directly, which skips
        /// OnTriggerModeChanged.
        /// </summary>
        protected bool stopDisplayTriggerMode;
        /// <summary>
        /// When set, AddTriggerTime does nothing and ResetTriggerTime only emits an optional
        /// clearing frame.
        /// </summary>
        private bool ignoreTrigger;

        /// <summary>
        /// Latched in OnFrameDataEvent once BET reaches TriggerTime, and cleared when stop-trigger
        /// mode is entered. Both stop-trigger branches of OnFrameDataEvent require it.
        /// </summary>
        private bool firstTriggerElapsed;

        //saves the newly connected channels
        internal Dictionary<ClientChannel, IDisplayBuffer> DisplayBuffers { get; }
        /// <summary>
        /// Pending trigger times in ascending order, because AddTriggerTime only appends values
        /// more than one data_frame_width after the last one. The head is the next trigger, and
        /// several places drop entries at or before DET.
        /// </summary>
        protected List<long> openTriggerTimes;
        /// <summary>
        /// XY pairs bound through BindChannel(x, y). A channel stays bound while any pair still
        /// uses it.
        /// </summary>
        private List<ST_XYChannelPair> XYChannelPair;
		/// <summary>
		/// When it holds groups, ThrowDisplayFrameEvent builds one frame per group instead of one
		/// frame per buffer.
		/// </summary>
		internal ChannelGroupCollection ChannelGroups;
        /// <summary>
        /// Markers added by BindMarker. Relative markers are moved after every live roll.
        /// </summary>
        protected List<DisplayGroupMarker> clientMarkers;



        //settings of the client
        private int maxResolution;                  // we cach it rather than asking the server every time
        /// <summary>
        /// Written only by the width setup methods. It may differ from the requested width: it is
        /// raised to 2 × minRecordSampleTime, capped by the resolution in XY mode, or set to frame
        /// width × frame count.
        /// </summary>
        private long _DisplayWidth;                  /* an interval in [usec] */
        /// <summary>
        /// When true, StartDisplay, GetDisplay, NewDisplayFrameRoll and the width setups leave DST
        /// where it is; the live roll only recomputes DET from it.
        /// </summary>
        public bool FixedDisplayTimes = false;
        /// <summary>
        /// FST..FET is the slice handed to the next display frame, and BST..BET is the range
        /// covered by the buffers. BST 0 marks an empty buffer, which OnFrameDataEvent replaces
        /// with the next frame's start.
        /// </summary>
        protected long FST, FET, BST, BET;
        protected long data_frame_width;            /* how many [usec] are a dataFrame 	*/
        protected long info_frame_time;             /* it is sufficient if the server sends FrameInfotelegrams seldom */
        protected long sample_width;                /* how many [usec] are a sample 		*/
        protected long frames_per_display;          /* how many dataframes are a display	*/
        protected long samples_per_display;         /* how many samples are a display	*/
        private long _samples_per_frame;						/* how many samples are a dataframe	*/
        protected long preferred_send_time;			/* hint to the server dataframeWidth */
        /// <summary>
        /// Written by each width setup; read by SlowDown to repeat it and by FindDisplaySpeed for
        /// the historical flag.
        /// </summary>
        private DisplayConfig currentDisplayConfig;
        /// <summary>
        /// Fixed at construction. It counts only while UseSpeedIndex is true: ResetSlowDown turns
        /// that on for positive values, and the first SlowDown while recording turns it off.
        /// </summary>
        protected readonly int SpeedIndex;
        private bool UseSpeedIndex;
        /// <summary>
        /// Slow-down level. SetSingleDisplayWidth adds 1,000,000 per level to the frame width,
        /// SlowDown stops the display at 4, OnFrameDataEvent stops on empty frames from 3, and
        /// LiveEvent reports whether it reached 4.
        /// </summary>
        private int slower;
        /// <summary>
        /// Counts enqueues made while the queue was already at its limit. Above 6 the queue is
        /// dropped; it goes back to 0 when not live and in SlowDown.
        /// </summary>
        private int slowDelay;
        /// <summary>
        /// Set by AddDisplayEvent under the queue lock and read and cleared by the dispatch thread,
        /// which then calls SlowDown.
        /// </summary>
        private bool isOverload;

        /* how many samples are a dataframe, yep it's really repeated */
        protected long samples_per_frame
        {
            get { return _samples_per_frame; }
            set
            {
                if (value != _samples_per_frame)
                {
                    _samples_per_frame = value;
                }
            }
        }

        /// <summary>
        /// −1 means not set. Only values above 0 make ThrowDisplayFrameEvent change the process
        /// affinity.
        /// </summary>
        private int core = -1;
        /// <summary>
        /// Process.ProcessorAffinity is a bit mask, so the value of Core is applied as a mask: 1
        /// selects the first processor, 3 the first two.
        /// </summary>
        protected System.IntPtr CorePtr;

        /// <summary>
        /// Collections, the queue and the dispatch thread exist before AddReceiveGroup subscribes
        /// to the receive group, so events raised right away find them. displayMode is also
        /// assigned before AddReceiveGroup, because _RefreshSinglePosition reads it there.
        /// </summary>
        internal DisplayGroup(TcAdsScopeClient parent, ReceiveMultiGroup baseGroup, int maxResolution, scopeDisplayModes displayMode, int speedIndex = 0)
        {
            this.parent = parent;

            this.maxResolution = maxResolution;
            SpeedIndex = speedIndex;

            DisplayBuffers = new Dictionary<ClientChannel, IDisplayBuffer>();
            XYChannelPair = new List<ST_XYChannelPair>();
			ChannelGroups = new ChannelGroupCollection();
            this.displayMode = displayMode;
            displayAction = new Mutex();
            DisplayQueue = new Queue<DisplayFrameEventArgs>();
            displayQueueFilledEvent = new AutoResetEvent(false);
            alive = true;
            // A background thread, so it does not keep the process alive; it ends when Dispose
            // clears alive.
            DisplayEventThread = new Thread(new ParameterizedThreadStart(DisplayEventCallback));
            DisplayEventThread.IsBackground = true;
            DisplayEventThread.Start();

            openTriggerTimes = new List<long>();
            clientMarkers = new List<DisplayGroupMarker>();

            // Runs last; it also sends the initial single-position offset to the server and copies
            // the group handle.
            AddReceiveGroup(baseGroup);
        }

        internal ReceiveMultiGroup BaseGroup
        {
            get { return baseGroup; }
        }

        /// <summary>
        /// Largest and smallest sample time of the bound channels, copied from the receive group.
        /// They set the trim margins, the minimum sample width and the 2 × minimum display width.
        /// </summary>
        public long maxRecordSampleTime { get; protected set; }

        public long minRecordSampleTime { get; protected set; }

        /// <summary>
        /// Start of the displayed window. Position exposes it, and Goto, StartDisplay and the roll
        /// move it.
        /// </summary>
        protected long DST
        {
            get; set;
        }

        /// <summary>
        /// End of the displayed window. Goto and StartDisplay clamp it to EndTime, and the trigger
        /// paths set it to the trigger time.
        /// </summary>
        protected long DET
        {
            get;
            set;
        }

        private scopeDisplayModes displayMode;
        public scopeDisplayModes DisplayMode
        {
            get { return displayMode; }
        }

        //scope client to which this group belongs
        public TcAdsScopeClient ConnectedClient
        {
            get { return parent; }
        }


        //ref: CHANNELTRIGGERMODE
        //handle given by the server
        public int ClientHandle
        {
            get { return clientHandle; }
        }

        public bool Live
        {
            get { return live; }
			// Raises LiveEvent on every assignment, including false to false. The second argument
			// tells subscribers whether the slow-down level reached 4, so an overload stop can be
			// told apart from a normal stop.
			internal set
            {
                live = value;
                if (LiveEvent != null)
				{
					LiveEvent(this, new DisplayLiveEventArgs(live, slower >= 4));
				}
            }
        }
        public bool Connected
        {
            get { return connected; }
        }

        public int ConnectedChannels
        {
            get{ return DisplayBuffers.Count; }
        }

        public event EventHandler WaitOnTriggerChanged;

        protected internal virtual void OnWaitOnTriggerChanged()
        {
            if (WaitOnTriggerChanged != null)
            {
                WaitOnTriggerChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// True when no channel buffers exist, which is also when ConnectedChannels is 0.
        /// </summary>
        public bool Empty { get { return this.ConnectedChannels <= 0; }}

        public bool WaitOnTrigger
        {
            get { return waitOnTrigger; }
			set
			{
				if (waitOnTrigger != value)
				{
					waitOnTrigger = value;
                    OnWaitOnTriggerChanged();
				}
            }
        }

        public event EventHandler TriggerTimeChanged;

        /// <summary>
        /// While stop-trigger mode is on, every new trigger time re-arms WaitOnTrigger before the
        /// subscribers are told about it.
        /// </summary>
        protected internal virtual void OnTriggerTimeChanged()
        {
            if (StopDisplayTriggerMode)
            {
                WaitOnTrigger = true;
            }

            if (TriggerTimeChanged != null)
            {
                TriggerTimeChanged(this, EventArgs.Empty);
            }
        }

        public long TriggerTime
        {
            get { return triggerTime; }
			set
			{
				if (triggerTime != value)
				{
					triggerTime = value;
                    OnTriggerTimeChanged();
				}
			}
        }

        public event EventHandler ClearWithTriggerChanged;
        /// <summary>
        /// ClearWithTrigger_StopDisplay
        /// </summary>
        protected internal virtual void OnClearWithTriggerStopDisplayChanged()
        {
            if (ClearWithTriggerChanged != null)
            {
                ClearWithTriggerChanged(this, EventArgs.Empty);
            }
        }


        /// <summary>
        /// ClearWithTrigger
        /// </summary>
        public bool ClearWithTrigger_StopDisplay
        {
            get { return clearWithTrigger_StopDisplay; }
            set
            {
                if (clearWithTrigger_StopDisplay != value)
                {
                    clearWithTrigger_StopDisplay = value;
                    OnClearWithTriggerStopDisplayChanged();
                }
            }
        }

        public event EventHandler StartDisplayTriggerModeChanged;
        /// <summary>
        /// Sets the stop-trigger field directly, so turning start-trigger mode on or off also ends
        /// stop-trigger mode without raising TriggerModeChanged.
        /// </summary>
        protected internal virtual void OnStartDisplayTriggerModeChanged()
        {
            if (StartDisplayTriggerModeChanged != null)
            {
                StartDisplayTriggerModeChanged(this, EventArgs.Empty);
            }

            this.stopDisplayTriggerMode = false;
        }
        public bool StartDisplayTriggerMode
        {
            get { return startDisplayTriggerMode; }
            set
            {
                if (startDisplayTriggerMode != value)
                {
                    startDisplayTriggerMode = value;
                    OnStartDisplayTriggerModeChanged();

                }
            }
        }

        public event EventHandler StartDisplayTriggerElapsedChanged;
        private void OnStartDisplayTriggerElapsedChanged()
        {
            StartDisplayTriggerElapsedChanged?.Invoke(this, EventArgs.Empty);
        }

        public long StartDisplayTriggerElapsed
        {
            get { return _StartDisplayTriggerElapsed; }
            set
            {
                if (_StartDisplayTriggerElapsed != value)
                {
                    _StartDisplayTriggerElapsed = value;
                    OnStartDisplayTriggerElapsedChanged();
                }
            }
        }

        public event EventHandler TriggerModeChanged;
        /// <summary>
        /// Drops triggers before DET first. Leaving stop mode ends the wait. Entering it targets
        /// the earliest remaining trigger, waits again and resets the first-trigger latch through
        /// the field, so FirstTriggerElapsedChanged is not raised here.
        /// </summary>
        protected internal virtual void OnTriggerModeChanged()
        {
            ClearOpenTriggerTimes();
            if (!stopDisplayTriggerMode)
            {
                WaitOnTrigger = false;
            }
            else
            {
                if (openTriggerTimes.Count > 0)
                {
                    TriggerTime = openTriggerTimes[0];
                }

				WaitOnTrigger = true;
				firstTriggerElapsed = false;
            }
            if (TriggerModeChanged != null)
            {
                TriggerModeChanged(this, EventArgs.Empty);
            }
        }
        //wait on clock 
        public bool StopDisplayTriggerMode
        {
            get { return stopDisplayTriggerMode; }
            set
			{
				if (stopDisplayTriggerMode != value)
				{
					stopDisplayTriggerMode = value;
                    OnTriggerModeChanged();
				}
            }
        }

        /// <summary>
        /// ignore triggertimes, don't stop at trigger times.
        /// </summary>
        public bool IgnoreTrigger 
        {
            // Unlike the other flags, the setter raises no event and does not compare with the old
            // value.
            get { return ignoreTrigger; }
            set
            {
                ignoreTrigger = value;
            }
        }

        public event EventHandler FirstTriggerElapsedChanged;
        protected internal virtual void OnFirstTriggerElapsedChanged()
        {
            if (FirstTriggerElapsedChanged != null)
            {
                FirstTriggerElapsedChanged(this, EventArgs.Empty);
            }
        }
        public bool FirstTriggerElapsed
        {
            get { return firstTriggerElapsed; }
			set
			{
				if (firstTriggerElapsed != value)
				{
					firstTriggerElapsed = value;
                    OnFirstTriggerElapsedChanged();
				}
			}
        }

        /// <summary>
        /// These three pass through to the client, so they follow the client's recording state
        /// rather than this group's buffers.
        /// </summary>
        public long RecordStartTime { get { return parent.RecordStartTime; } }

        public long RunStarttime { get { return parent.RunStartTime; } }

        public long EndTime { get { return parent.EndTime; } }

        /// <summary>
        /// The internal setter moves only DST; unlike Goto it neither recomputes DET nor orders
        /// data.
        /// </summary>
        public long Position { get { return DST; } internal set { DST = value; } }

        internal int MaxResolution { get { return maxResolution; } }

        public long DisplayWidth
        {
            get { return _DisplayWidth; }
            protected set { _DisplayWidth = value; }
        }

        /// <summary>
        /// In display mode of scopeDisplayModes.SingleValue. The Position of the only timestamp displayed on the screen.
        /// </summary>
        public double SinglePosition
        {
            get { return _SinglePosition; }
            set
            {
                // Values above 1 are ignored without error. On a change, the new offset is sent to
                // the server, and outside live mode, when DST is at or after the run start, a full
                // Goto reloads the window.
                if (_SinglePosition != value && value <= 1)
                {
                    _SinglePosition = value;
                    _RefreshSinglePosition();
                    if (DST >= RunStarttime && !live)
                    {
                        Goto(DST, false);
                    }
                }
            }
        }

        /// <summary>
        /// These expose the sizes computed by the last width setup; they are 0 before any setup
        /// with bound channels.
        /// </summary>
        public long DataFrameWidth { get { return data_frame_width; } }
        public long InfoFrameTime { get { return info_frame_time; } }
        public long SampleWidth { get { return sample_width; } }
        public long FramesPerDisplay { get { return frames_per_display;	 } }
        public long SamplesPerDisplay {get{ return samples_per_display;} }
        public long SamplesPerFrame { get { return samples_per_frame; } }

        /// <summary>
        /// 0 lets FindDisplaySpeed choose the frame width. A change resets the slow-down and
        /// re-runs only the SingleValue or XY setup; the other modes read the value in StartDisplay
        /// and in the finally block of OnFrameDataEvent.
        /// </summary>
        public long Preferred_send_time
        {
            get
            {
                return preferred_send_time;
            }
            set
            {
                if (preferred_send_time != value)
                {
                    preferred_send_time = value;
                    ResetSlowDown();
                    if (DisplayMode == scopeDisplayModes.SingleValue)
                    {
                        SetSingleDisplayWidth(DisplayWidth);
                    }
                    else if (DisplayMode == scopeDisplayModes.XY)
                    {
                        SetXYDisplayWidth(DisplayWidth, resolution);
                    }
                }
            }
        }

        [Obsolete("Use static Propertiy 'LiveDisplayWidhtMinimum' instead.")]
        public long LiveMinimum
        {
            get
            {
                return LiveDisplayWidthMinimum;
            }
        }

        /// <summary>
        /// StartDisplay refuses windows narrower than this, and the width setups refuse such widths
        /// while live.
        /// </summary>
        public static long LiveDisplayWidthMinimum
        {
            get
            {
                return DisplaySpeedHelper.DisplayWidthLiveMinimum;
            }
        }

        public static long MinSendFrameTime
        {
            get
            {
                return DisplaySpeedHelper.MinDataFrameTime;
            }
        }

        public uint Resolution
        {
            get { return resolution; }
        }

        /// <summary>
        /// Set to the processor number (eg. 1-3) to exclude UI drawing time of the client application from scope client execution thread or specify 0 to let the application handle its own core usage.
        /// Setting it to 0 will remove this behaviour.
        /// </summary>
        public int Core {
            get {
                return core;
            }
            set {
                // Only a change runs OnCoreChanged; the new mask is applied at the next
                // ThrowDisplayFrameEvent.
                if(core != value) {
                    core = value;
                    OnCoreChanged();
                }
            }
        }
        public event EventHandler CoreChanged;
        protected internal virtual void OnCoreChanged() {
            // Only rebuilds the mask; the process affinity itself changes lazily on the next
            // display frame.
            CorePtr = new System.IntPtr(Core);
            if (CoreChanged != null) {
                CoreChanged(this, EventArgs.Empty);
            }
        }

        public event EventHandler<DisplayFrameEventArgs> DisplayEvent;

        public event EventHandler<MarkerFrameEventArgs> MarkerEvent;

        public event EventHandler<DisplayLiveEventArgs> LiveEvent;

        public event EventHandler UnexpectedStopEvent;

        /// <summary>
        /// Relies on the ascending order: it stops at the first entry at or after DET. Example:
        /// [100, 200, 300] with DET 250 becomes [300].
        /// </summary>
        protected virtual void ClearOpenTriggerTimes()
        {
            while (openTriggerTimes.Count > 0 && openTriggerTimes[0] < DET)
            {
                openTriggerTimes.RemoveAt(0);
            }
        }

        /// <summary>
        /// The three handlers subscribed here are removed again by RemoveReciveGroup.
        /// </summary>
        private void AddReceiveGroup(ReceiveMultiGroup newgroup)
        {
            baseGroup = newgroup;
            newgroup.FrameDataEvent += OnFrameDataEvent;
            newgroup.FrameInfoEvent += OnFrameInfoEvent;
            newgroup.OrderedDataEvent += OnOrderedDataEvent;

			_RefreshSinglePosition();

			clientHandle = newgroup.Handle;

        }

        private void _RefreshSinglePosition()
        {

            // Only these two modes use an offset. It is UsedDisplayWidth × (1 − SinglePosition):
            // width 1,000,000 with position 0.75 sends 250,000, and position 1 sends exactly 0
            // with no floating-point step.
            if(DisplayMode == scopeDisplayModes.SingleValue || DisplayMode == scopeDisplayModes.MultiValuesArray)
            {
                baseGroup.UpdatePositionOffset(SinglePosition == 1 ? 0L : (long)(UsedDisplayWidth - UsedDisplayWidth * SinglePosition));
            }
        }

        /// <summary>
        /// remove and deactivate the connections to callback functions
        /// </summary>
        private void RemoveReciveGroup()
        {
            // Mirrors AddReceiveGroup; after this the group receives no more frames, info or
            // ordered data.
            baseGroup.FrameInfoEvent -= OnFrameInfoEvent;
            baseGroup.FrameDataEvent -= OnFrameDataEvent;
            baseGroup.OrderedDataEvent -= OnOrderedDataEvent;
        }

        /// <summary>
        /// SingleValue, MultiValuesArray and image data get the unordered SingleValueDisplayBuffer;
        /// everything else gets the time-ordered DisplayBuffer. Dictionary.Add throws on a channel
        /// that is already present, so callers check IsBind first.
        /// </summary>
        internal void AddDisplayBuffer(ClientChannel channel)
        {
            IDisplayBuffer tmp = null;

            if (displayMode == scopeDisplayModes.MultiValuesArray || displayMode == scopeDisplayModes.SingleValue//ref: SINGLEDISPLAY
				|| DataTypeConverter.IsImage(channel.Description.DataType))
            {
                tmp = new SingleValueDisplayBuffer(channel);
            }
            else
            {
                tmp = new DisplayBuffer(channel);
            }

            DisplayBuffers.Add(channel, tmp);
        }

        /// <summary>
        /// Body of the dispatch thread. It waits for the event, then drains the queue until it is
        /// empty and waits again. After an exception from a subscriber the remaining items wait for
        /// the next Set.
        /// </summary>
        void DisplayEventCallback(object none)
        {
            // Below-normal priority leaves the receive and UI threads ahead of event delivery.
            Thread.CurrentThread.Priority = ThreadPriority.BelowNormal;
            CorePtr = new System.IntPtr(Core);

            while (alive)
            {
                try
                {
                    displayQueueFilledEvent.WaitOne();
                    try
                    {
                        while (alive)
                        {
                            DisplayFrameEventArgs eventArg;
                            // While overloaded the queue is not read. The flag is cleared here, so
                            // the loop goes back to dequeuing also when SlowDown does nothing
                            // outside recording.
                            if (isOverload)
                            {
                                isOverload = false;
                                SlowDown();
                            }
                            else
                            {
                                lock (((System.Collections.ICollection)DisplayQueue).SyncRoot)
                                {
                                    if (DisplayQueue.Count == 0)
                                        break;
                                    // Only the dequeue happens under the lock, so a slow
                                    // subscriber never blocks AddDisplayEvent on the receive side.
                                    eventArg = DisplayQueue.Dequeue();
                                }
                                // Copying the delegate first keeps an unsubscribe between the null
                                // check and the call from causing a null invocation.
                                var ev = DisplayEvent;
                                if (alive && ev != null)
                                    ev(this, eventArg);
                            }
                        }
                    }
                    catch (Exception exc)
                    {
                        Logging.LoggingManager.LogLine(new ClientLog("Error in DisplayEventCallback. -> " + exc.Message, Logging.Severity.Error, null, "Scope Client", null, this));
                    }
                }
                catch (Exception exc)
                {
                    Logging.LoggingManager.LogLine(new ClientLog("Error in DisplayEventCallback -> displayQueueFilledEvent.WaitOne. This is suspicious to lead in an VS exception. -> " + exc.Message, Logging.Severity.Error, null, "Scope Client", null, this));
                }
            }
        }

        /// <summary>
        /// Dictionary.Remove returns false for a missing channel instead of throwing.
        /// </summary>
        private void DelDisplayBuffer(ClientChannel channel)
        {
            DisplayBuffers.Remove(channel);
        }


        /// <summary>
        /// remove old samples from buffers
        /// </summary>
        protected void TrimDisplayBuffers(long begin, long end)
        {
            if (DisplayMode == scopeDisplayModes.SingleValue || DisplayMode == scopeDisplayModes.MultiValuesArray)//ref: SINGLEDISPLAY
            {
                //not ordered buffer -> only redraw from start of all buffers
                long minStart = Int64.MaxValue;
                long maxEnd = Int64.MinValue;

                foreach (IDisplayBuffer db in DisplayBuffers.Values)
                {
                    db.TrimDisplayBuffer(begin, end);
                    if (db.BufferStartTime < minStart)
                    {
                        minStart = db.BufferStartTime;
                    }
                    if (db.BufferEndTime > maxEnd)
                    {
                        maxEnd = db.BufferEndTime;
                    }
                }
                if (minStart < begin)
                {
                    minStart = begin;
                }
                if (maxEnd > end)
                {
                    maxEnd = end;
                }
                BST = minStart;
                BET = maxEnd;
            }
            else
            {
                BST = begin;
                BET = end;

                foreach (IDisplayBuffer db in DisplayBuffers.Values)
                {
                    db.TrimDisplayBuffer(begin, end);
                    if (BST < db.BufferStartTime)
                    {
                        BST = db.BufferStartTime;
                    }
                    if (BET > db.BufferEndTime)
                    {
                        BET = db.BufferEndTime;
                    }
                }
            }
        }

        /// <summary>
        /// Same two rules as TrimDisplayBuffers, but only the start is cut; each buffer keeps its
        /// own end and BET is left untouched.
        /// </summary>
        protected void TrimBufferStart(long begin)
        {
            if (DisplayMode == scopeDisplayModes.SingleValue || DisplayMode == scopeDisplayModes.MultiValuesArray)//ref: SINGLEDISPLAY
            {
                //not ordered buffer -> only redraw from start of all buffers
                long minStart = Int64.MaxValue;
                foreach (IDisplayBuffer db in DisplayBuffers.Values)
                {
                    db.TrimDisplayBuffer(begin, db.BufferEndTime);
                    if (db.BufferStartTime < minStart)
                    {
                        minStart = db.BufferStartTime;
                    }
                }
                if (minStart < begin)
                {
                    minStart = begin;
                }
                BST = minStart;
            }
            else
            {
                BST = begin;
                foreach (IDisplayBuffer db in DisplayBuffers.Values)
                {
                    db.TrimDisplayBuffer(begin, db.BufferEndTime);
                    if (BST < db.BufferStartTime)
                    {
                        BST = db.BufferStartTime;
                    }
                }
            }
        }

        /// <summary>
        /// remove all samples from buffers
        /// </summary>
        protected void ClearDisplayBuffers()
        {
            BST = 0;
            BET = 0;

            foreach (IDisplayBuffer db in DisplayBuffers.Values)
            {
                db.ClearDisplayBuffer();
            }

        }

        /// <summary>
        /// Request recorded data of the interval from the server, limited to the recorded range.
        /// </summary>
        public void OrderData(long start, long end)
        {
            long groupEnd = baseGroup.EndTime;
            long groupStart = baseGroup.StartTime;
            long width = end - start;
            if (width < data_frame_width)
            {
                width = data_frame_width;
                end = start + data_frame_width;
            }

            // Example: UsedDisplayWidth 1,000, SinglePosition 0.5, group end 5,000, not recording:
            // start 4,800 puts the marked point at 5,300, so the window moves to 4,500..5,500.
            if (displayMode == scopeDisplayModes.SingleValue)
            {
                // In SingleValue the whole window is moved back when its marked point lies
                // past the group end, plus the puffer time while recording.
                if (start + UsedDisplayWidth * SinglePosition > groupEnd + (parent.State == ScopeClientStates.RECORD ? NOTIFICATION_PUFFER_TIME : 0L))
                {
                    start = groupEnd - (long)(UsedDisplayWidth * SinglePosition);
                    end = start + UsedDisplayWidth;
                }
            }
            else if (end > groupEnd)
            {
                // The window keeps its width and ends at the group end. If the new start falls
                // inside the buffer and the end lies past it, only the missing tail is fetched.
                // Example: end 1,000, width 300, buffer 600..800 turns 900..1,200 into 800..1,000.
                end = groupEnd;
                start = groupEnd - width;
                if (start >= BST && start < BET && end > BET)
                {
                    start = BET;
                }
            }

            if (start < groupStart)
            {
                // Ordered modes pin the start to the group start and drop the part already
                // buffered at the front; SingleValue and MultiValuesArray start one
                // minRecordSampleTime before the group start.
                if (displayMode != scopeDisplayModes.MultiValuesArray && displayMode != scopeDisplayModes.SingleValue)
                {
                    start = groupStart;
                    end = groupStart + width;
                    if (end >= BST && end <= BET && start < BST)
                    {
                        end = BST;
                    }
                    if (end > groupEnd)
                    {
                        end = groupEnd;
                    }
                }
                else
                {
                    start = groupStart - minRecordSampleTime;
                    end = start + width;
                    if (end > groupEnd)
                    {
                        end = groupEnd;
                    }
                }
            }

            // Nothing is requested while sample_width is 0, which is the case before a width setup
            // with bound channels has run.
            if (sample_width > 0)
            {
                baseGroup.OrderData(start, end, data_frame_width, info_frame_time, sample_width, samples_per_frame, DisplayWidth);
            }
        }

        /// <summary>
        /// Calculate Index of Date, used in pick Routines
        /// </summary>
        /// <param name="Times"></param>
        /// <param name="time"></param>
        /// <returns></returns>
        internal int FindTimeIndex(List<long> Times, long time)
        {
            int min = 0;
            int max = Times.Count - 1;    // [0..size-1]

            while (min <= max)
            {
                var mid = (min + max) / 2;
                if (Times[mid] == time)
                {
                    return mid;
                }
                else if (Times[mid] < time)
                {
                    min = mid + 1;
                }
                else
                {
                    max = mid - 1;
                }
            }// while
            if (max >= 0)
            {
                return max; // = (low + high - 1) 
            }

            return max + 1;
        }

        /// <summary>
        /// Add SingleChannelFrame to List
        /// </summary>
        /// <param name="OldFrames">List of Channelframes already added to Multiframe</param>
        /// <param name="NewFrame">Channelframe that should be added to Multiframe</param>
        internal void AddFrame(List<SingleChannelFrame> OldFrames, SingleChannelFrame NewFrame)
        {
            if (CanAddFrame(OldFrames, ref NewFrame))
            {
                OldFrames.Add(NewFrame);
            }
        }

        /// <summary>
        /// Adjust frames with one value per timestamp to frames with max and min values per timestamp.
        /// Add arbitrary channel to multidatastructure
        /// </summary>
        /// <param name="OldFrames"></param>
        /// <param name="NewFrame"></param>
        private bool CanAddFrame(List<SingleChannelFrame> OldFrames, ref SingleChannelFrame NewFrame)
        {
            if (OldFrames.Count == 0)
                return true;

            var sample = OldFrames[0];

            if (sample.Times.Count > 0 || NewFrame.Times.Count > 0)
            {
                if (sample.Times.Count == 1 && sample.Times.Count == NewFrame.Times.Count && sample.Times[0] == NewFrame.Times[0])
                {
					return true;
                }
                else if (sample.Times.Count > 0 && NewFrame.Times.Count > 0)
                {
                    if (sample.Times.Count > 1 || NewFrame.Times.Count > 1)
                    {
						// Frames with the same count and the same first two timestamps are taken
						// as already aligned and added unchanged.
						if (sample.Times.Count != NewFrame.Times.Count
							|| sample.Times[0] != NewFrame.Times[0]
							|| sample.Times[1] != NewFrame.Times[1])
						{
							int OldStart = 0, NewStart = 0;
							int OldIdx = OldStart, NewIdx = NewStart;
							int Step = 1;
							// Mixing one sample with several keeps Step at 1: the other frame is
							// cut to the single entry nearest at or before the lone timestamp.
							if (sample.Times.Count == 1)
							{
								// OldFrame has one value per time while NewFrame has min and max values per time
								NewIdx = FindTimeIndex(NewFrame.Times, sample.Times[0]);
							}
							else if (NewFrame.Times.Count == 1)
							{
								// NewFrame has one value per time while OldFrames has min and max values per time
								OldIdx = FindTimeIndex(sample.Times, NewFrame.Times[0]);
							}
							else if (sample.Times[0] == sample.Times[1]
								|| NewFrame.Times[0] == NewFrame.Times[1])
							{
								//mark step to jump to next values in the loop below if one frame
								//already contains min and max values per time while the other one contains only one value per time							
								long timeResultingOldFrames = GetResultingSampleTime(sample);
								long timeResultingNewFrame = GetResultingSampleTime(NewFrame);
								if (timeResultingOldFrames != timeResultingNewFrame)
								{
									throw new InvalidOperationException($"Failed to build Multi-Data-Frame with Frames '{sample.Channel.Name}' and '{NewFrame.Channel.Name}'. Invalid Resulting SampleWidth");
								}

								// Offsets up to half a sample count as aligned. Otherwise the
								// shift is counted in samples and doubled, because min/max frames
								// hold two entries per timestamp. Example: sample time 100, old
								// start 1,000, new start 1,200: shift 2, so OldIdx 4; with 20
								// entries each, Step is 16.
								if (Math.Abs(sample.Times[0] - NewFrame.Times[0]) > timeResultingOldFrames / 2)
								{
									long Difference = (long)Math.Round((double)(NewFrame.Times[0] - sample.Times[0]) / timeResultingOldFrames);

									if (Difference < 0)
									{
										NewIdx = -(int)(2 * Difference);
										OldIdx = 0;
									}
									else
									{
										OldIdx = (int)(2 * Difference);
										NewIdx = 0;
									}
								}

								int CountOldToWrite = sample.Times.Count - OldIdx;
								int CountNewToWrite = NewFrame.Times.Count - NewIdx;
								// Step is the overlap length after the offsets, so both frames are
								// cut to the same number of entries.
								int Count = CountOldToWrite < CountNewToWrite ? CountOldToWrite : CountNewToWrite;
								Step = Count;
							}
							else
							{
								// Both frames contain only one value per time, so find the frames that contain the oldest and newest values.
								if (Math.Abs(sample.Times[0] - NewFrame.Times[0]) > sample.Channel.TargetSampleTime / 2)
								{
									long Difference = (long)Math.Round((double)(NewFrame.Times[0] - sample.Times[0]) / sample.Channel.TargetSampleTime);

									if (Difference < 0)
									{
										NewIdx = -(int)Difference;
										OldIdx = 0;
									}
									else
									{
										OldIdx = (int)Difference;
										NewIdx = 0;
									}
								}

								int CountOldToWrite = sample.Times.Count - OldIdx;
								int CountNewToWrite = NewFrame.Times.Count - NewIdx;
								int Count = CountOldToWrite < CountNewToWrite ? CountOldToWrite : CountNewToWrite;
								Step = Count;
							}

							// At least one value is needed
							if (Step <= 0)
							{
								// A negative or zero overlap throws; GetChannelFrame catches this,
								// logs it and drops the whole group frame.
								throw new InvalidOperationException($"Failed to build Multi-Data-Frame with Frames '{sample.Channel.Name}' and '{NewFrame.Channel.Name}'. Invalid Resulting SampleWidth");
							}

							// Trim new frame if necessary
							if (NewFrame.Times.Count != Step)
							{
								NewFrame.Values = NewFrame.Values.GetRange(NewIdx, Step);
								NewFrame.Times = NewFrame.Times.GetRange(NewIdx, Step);
							}

							// Trim old frames if necessary
							if (sample.Times.Count != Step)
							{
								foreach (SingleChannelFrame oldFrame in OldFrames)
								{
									oldFrame.Times = oldFrame.Times.GetRange(OldIdx, Step);
									oldFrame.Values = oldFrame.Values.GetRange(OldIdx, Step);
								}
							}
						}
						return true;
                    }
                }
                //Inconsistent frame, don't add it
                Logging.LoggingManager.LogLine(new ClientLog("Failed to build frame for Multi-Data-Frame with Frames '" + sample.Channel.Name + "' and '" + NewFrame.Channel.Name + "'",
                    Logging.Severity.Error, null, "Scope Client", null, this));
                return false;


            }
            return true;
        }

		/// <summary>
		/// Gets the time between the first two different timestameps in a singleChannelFrame.
		/// If none is found, calculate either the sampleWitdh(choosen groupwise via maximum Resolution) or the targetSampletime.
		/// </summary>
		/// <param name="Frame"></param>
		/// <returns></returns>
		private long GetResultingSampleTime(SingleChannelFrame Frame)
		{
			for (int i = 1; i < Frame.Times.Count; i++)
			{
				if (Frame.Times[i] != Frame.Times[0])
				{
					return Frame.Times[i] - Frame.Times[0];
				}
			}
			if (Frame.Channel.TargetSampleTime <= SampleWidth)
			{
				return SampleWidth;
			}
			return Frame.Channel.TargetSampleTime;
		}

        private void getPrioSampleTimeInfos(ChannelGroup group, long frameStart, long frameEnd,
            out ClientChannel sampleTimePrioChannel, out SingleChannelFrame prioSampleTimeFrame)
        {
            sampleTimePrioChannel = null;
            prioSampleTimeFrame = null;
            // An index of −1 or one past the end means the group has no priority channel, and both
            // outputs stay null.
            if(group.SampleTimePrioIndex >= 0 && group.Channels.Count > group.SampleTimePrioIndex)
            {
                sampleTimePrioChannel = group.Channels.ElementAt(group.SampleTimePrioIndex);


                prioSampleTimeFrame = null;

                if (DisplayBuffers.ContainsKey(sampleTimePrioChannel))
                {
                    // The priority frame is read only once here, and addChannelFrame reuses it for
                    // the priority channel itself.
                    prioSampleTimeFrame = DisplayBuffers[sampleTimePrioChannel].NewDisplayFrame2(frameStart, frameEnd);
                }
            }
        }

        /// <summary>
        /// Channels with the priority sample time, or groups without a priority channel, keep their
        /// own frame. Faster or slower channels are resampled onto the priority channel's
        /// timestamps, so every frame in the group lines up. An unbound channel or an empty read
        /// gives null.
        /// </summary>
        private SingleChannelFrame addChannelFrame(ClientChannel channel, ClientChannel sampleTimePrioChannel, SingleChannelFrame prioSampleTimeFrame, long frameStart, long frameEnd)
        {
            if (channel == sampleTimePrioChannel && prioSampleTimeFrame != null)
            {
                return prioSampleTimeFrame;
            }
            else if (DisplayBuffers.ContainsKey(channel))
            {
                SingleChannelFrame channelFrame = DisplayBuffers[channel].NewDisplayFrame2(frameStart, frameEnd);
                
                if (channelFrame != null)
                {
                    if (sampleTimePrioChannel == null || channel.TargetSampleTime == sampleTimePrioChannel.TargetSampleTime)
                    {
                        return channelFrame;
                    }
                    else if (channel.TargetSampleTime > sampleTimePrioChannel.TargetSampleTime)
                    {
                        return addChannelFrame_WithLargerSampleTime(channel, prioSampleTimeFrame, channelFrame);                        
                    }
                    else if (channel.TargetSampleTime < sampleTimePrioChannel.TargetSampleTime)
                    {
                        return addChannelFrame_WithSmallerSampleTime(channel, prioSampleTimeFrame, channelFrame);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// A min/max frame shows itself by equal first two timestamps; at least three entries are
        /// needed for the test.
        /// </summary>
        private bool UseMinMaxValues(SingleChannelFrame channelFrame)
        {
            return channelFrame.Times.Count > 2 && channelFrame.Times[0] == channelFrame.Times[1];
        }

        /// <summary>
        /// For a channel sampled faster than the priority channel. At each priority timestamp
        /// (every second entry when the priority frame holds pairs), a cursor moves forward to the
        /// first channel sample not earlier than it. The cursor stops short of the frame end, and
        /// that value is taken; for pairs, the second value comes one entry further on when the
        /// channel frame holds pairs. Example: priority times 0,10,20 and channel times 0,2,…,20
        /// pick indices 0, 5 and 10.
        /// </summary>
        private SingleChannelFrame addChannelFrame_WithSmallerSampleTime(ClientChannel channel, SingleChannelFrame prioSampleTimeFrame, SingleChannelFrame channelFrame)
        {
            List<long> times = new List<long>();
            List<object> values = new List<object>();

            int prioSampleValuesPerTimeStamp = UseMinMaxValues(prioSampleTimeFrame) ? 2 : 1;
            int channelValuesPerTimeStamp = UseMinMaxValues(channelFrame) ? 1 : 0;
          
            int recentPointInChannel = 0;
            for (int i = 0; i < prioSampleTimeFrame.Times.Count(); i += prioSampleValuesPerTimeStamp)
            {
                times.Add(prioSampleTimeFrame.Times[i]);

                while (recentPointInChannel + 1 + channelValuesPerTimeStamp < channelFrame.Values.Count() && channelFrame.Times[recentPointInChannel] < prioSampleTimeFrame.Times[i])
                {
                    recentPointInChannel++;
                }

                values.Add(channelFrame.Values[recentPointInChannel]);

                if (prioSampleValuesPerTimeStamp == 2)
                {
                    times.Add(prioSampleTimeFrame.Times[i]);
                    values.Add(channelFrame.Values[recentPointInChannel + channelValuesPerTimeStamp]);
                }
            }

            return new SingleChannelFrame(channel, times, values, channelFrame.MinScale, channelFrame.MaxScale, channelFrame.ValidMinMax);
        }

        /// <summary>
        /// For a channel sampled more slowly: each priority timestamp repeats the current channel
        /// value, and the cursor moves at most one sample (or one pair) per timestamp once the time
        /// passes the next channel timestamp. Example: priority 0,5,10,15,20 and channel 0,10,20
        /// give values v0, v0, v0, v1, v1.
        /// </summary>
        private SingleChannelFrame addChannelFrame_WithLargerSampleTime(ClientChannel channel, SingleChannelFrame prioSampleTimeFrame, SingleChannelFrame channelFrame)
        {
            List<long> times = new List<long>();
            List<object> values = new List<object>();

            int channelRecentPoint = 0;
            int channelValuesPerTimeStamp = UseMinMaxValues(channelFrame) ? 2 : 1;
            for (int i = 0; i < prioSampleTimeFrame.Times.Count(); i++)
            {

                times.Add(prioSampleTimeFrame.Times[i]);

                if (channelRecentPoint + channelValuesPerTimeStamp < channelFrame.Times.Count && prioSampleTimeFrame.Times[i] > channelFrame.Times[channelRecentPoint + channelValuesPerTimeStamp])
                {
                    channelRecentPoint += channelValuesPerTimeStamp;
                }
                values.Add(channelFrame.Values[channelRecentPoint]);
            }

            return new SingleChannelFrame(channel, times, values, channelFrame.MinScale, channelFrame.MaxScale, channelFrame.ValidMinMax);
        }

        /// <summary>
        /// Get max and min values for single timestamps in period of single scope frame
        /// </summary>
        /// <param name="group">Channels that should be grouped</param>
        /// <param name="frameStart">start of scope frame</param>
        /// <param name="frameEnd">end of scope frame</param>
        /// <returns></returns>
        internal DisplayFrameEventArgs.ChannelFrame? GetChannelFrame(ChannelGroup group, long frameStart, long frameEnd)
        {                       
            try
            {
                List<SingleChannelFrame> channelFrames = new List<SingleChannelFrame>(group.Channels.Count);

                //used if channelgroup contains prio samplerate channel.
                ClientChannel sampleTimePrioChannel;
                SingleChannelFrame prioSampleTimeFrame;
                getPrioSampleTimeInfos(group, frameStart, frameEnd, out sampleTimePrioChannel, out prioSampleTimeFrame);

                foreach (var channel in group.Channels)
                {
                    SingleChannelFrame channelFrame = addChannelFrame(channel, sampleTimePrioChannel, prioSampleTimeFrame, frameStart, frameEnd);

                    if (channelFrame != null)
                    {
                        AddFrame(channelFrames, channelFrame);
                    }
                }

                if (channelFrames.Count > 0)
                {
                    return new DisplayFrameEventArgs.ChannelFrame(channelFrames, group.channelX, group.channelY);
                }
            }
            catch(InvalidOperationException exc)
            {
                Logging.LoggingManager.LogLine(new ClientLog(exc.Message,
                                        Logging.Severity.Error, null, "Scope Client", null, this));
            }
            return null;
        }

        //get min and max values per sample in single frames
        private DisplayFrameEventArgs.ChannelFrame? GetChannelFrame(ClientChannel xChannel, ClientChannel yChannel, long frameStart, long frameEnd)
        {
            DisplayFrameEventArgs.ChannelFrame xFrame = DisplayBuffers[xChannel].NewDisplayFrame(frameStart, frameEnd);
            DisplayFrameEventArgs.ChannelFrame yFrame = DisplayBuffers[yChannel].NewDisplayFrame(frameStart, frameEnd);
            if (xFrame.Times.Count > 0 && yFrame.Times.Count > 0)
            {
                if (xFrame.Times.Count == yFrame.Times.Count && xFrame.Values.Count == yFrame.Values.Count)
                {
                    if (xFrame.Times[0] == yFrame.Times[0] ||
                        Math.Abs(xFrame.Times[0] - yFrame.Times[0]) < xChannel.RecordTimes.TargetSampleTime / 2)
                    {

                        return new DisplayFrameEventArgs.ChannelFrame(xChannel, yChannel, xFrame.Values, yFrame.Values, yFrame.MinScale, yFrame.MaxScale, xFrame.MinScale, xFrame.MaxScale, yFrame.ValidMinMax, xFrame.Times);
                    }
                }

                //Inconsistent frame, so try to synchronize them
                int OldIdx = 0, NewIdx = 0;
                int oldStart = 0;
                int newStart = 0;

				// Example: target sample time 10, X starting at 100 and Y at 130 gives −3, so the
				// first three X samples are skipped. With 50 samples each, 47 pairs remain.
				long diff = (long)Math.Round((double)(xFrame.Times[0] - yFrame.Times[0]) / xChannel.RecordTimes.TargetSampleTime);

				if (diff < 0)
                {
                    OldIdx = -(int)diff;
                    newStart = 0;

				}
                else
                {
                    OldIdx = 0;
                    newStart = (int)diff;
                }

                int CountOldToWrite = xFrame.Times.Count - OldIdx;
                int CountNewToWrite = yFrame.Times.Count - newStart;
                int Count = CountOldToWrite < CountNewToWrite ? CountOldToWrite : CountNewToWrite;

                if (Count > 0)
                {
                    return new DisplayFrameEventArgs.ChannelFrame(xChannel, yChannel, xFrame.Values.GetRange(OldIdx, Count), yFrame.Values.GetRange(newStart, Count), yFrame.MinScale, yFrame.MaxScale, xFrame.MinScale, xFrame.MaxScale, yFrame.ValidMinMax, xFrame.Times.GetRange(OldIdx, Count));
                }
                //Inconsistent frame, don't add it
                Logging.LoggingManager.LogLine(new ClientLog(String.Format("Failed to build frame for xyChannel x:'{0}' y:'{1}'. Value times does not match.",xChannel.Name,yChannel.Name), Logging.Severity.Error, null, "Scope Client", null, this));

                return null;
            }
            if (xFrame.Times.Count == 0 && yFrame.Times.Count == 0)
            {
                return new DisplayFrameEventArgs.ChannelFrame(xChannel, yChannel, new List<object>(), new List<object>(), yFrame.MinScale, yFrame.MaxScale, xFrame.MinScale, xFrame.MaxScale, yFrame.ValidMinMax && xFrame.ValidMinMax, null);
            }

            //Inconsistent frame, don't add it
            Logging.LoggingManager.LogLine(new ClientLog(String.Format("Failed to build frame for xyChannel x:'{0}' y:'{1}'. Not enough values.", xChannel.Name, yChannel.Name), Logging.Severity.Error, null, "Scope Client", null, this));
            return null;
        }

        /// <summary>
        /// Builds the event args for one slice and queues them, so subscribers run on the dispatch
        /// thread, not the caller's. timesOnly skips all data and carries only the record range and
        /// position.
        /// </summary>
        internal virtual void ThrowDisplayFrameEvent(bool forward,  bool timesOnly, bool clear, long frameStart, long frameEnd)
        {
            var currentProcess = Process.GetCurrentProcess();
            // ProcessorAffinity belongs to the whole process, not only this thread, so setting it
            // affects every thread of the application.
            if (Core > 0 && currentProcess.ProcessorAffinity != CorePtr)
            {
                try
                {
                    currentProcess.ProcessorAffinity = CorePtr;
                }
                catch (Exception exc)
                {
                    Logging.LoggingManager.LogLine(new ClientLog("Failed to assign cores -> " + exc.Message, Logging.Severity.Warning, null, "Scope Client", null, this));
                }
            }

            DisplayFrameEventArgs displayArgs = new DisplayFrameEventArgs(forward, timesOnly, clear, RecordStartTime, EndTime, Position);
            if (!timesOnly)
            {
                if (ChannelGroups.Count > 0)
                {
                    foreach (ChannelGroup group in ChannelGroups)
                    {
                        // These two modes redraw the whole plot for every frame, so the clear flag
                        // is forced even if the caller passed false.
                        if (displayMode == scopeDisplayModes.MultiValuesArray ||      // Multi Frame Sync -> Reset after every DW section
                            displayMode == scopeDisplayModes.SingleValue)         // Single Display -> Reset after every redraw
                        {
                            displayArgs.ClearDisplay = true;
                        }
                        DisplayFrameEventArgs.ChannelFrame? channelFrame = GetChannelFrame(group, frameStart, frameEnd);

                        if (channelFrame.HasValue)
                        {
                            displayArgs.ChannelFrames.Add(channelFrame.Value);
                        }
                    }
                }
                else
                {
                    if (displayMode == scopeDisplayModes.XT)
                    {
                        foreach (IDisplayBuffer disp in DisplayBuffers.Values)
                        {
                            displayArgs.ChannelFrames.Add(disp.NewDisplayFrame(frameStart, frameEnd));
                        }
                    }
                    else if (displayMode == scopeDisplayModes.XY)
                    {
                        foreach (ST_XYChannelPair xy_pair in XYChannelPair)
                        {
                            DisplayFrameEventArgs.ChannelFrame? channelFrame = GetChannelFrame(xy_pair.channelX, xy_pair.channelY, frameStart, frameEnd);

                            if (channelFrame.HasValue)
                            {
                                displayArgs.ChannelFrames.Add(channelFrame.Value);
                            }
                        }
                    }
                    else if (displayMode == scopeDisplayModes.SingleValue ||  // Single Display -> RollModeSingle
                        displayMode == scopeDisplayModes.MultiValuesArray)      // Multi Frame Sync -> RollModeSingle
                    {

                        // The slice is the last maxRecordSampleTime before frameEnd, moved forward
                        // to any buffer that starts later. The moved slice also applies to the
                        // buffers after it in the loop. Example: end 1,000 and sample time 100
                        // give 900..1,000; a buffer starting at 950 moves it to 950..1,050.
                        frameStart = frameEnd - maxRecordSampleTime;

                        displayArgs.ClearDisplay = true;
                        foreach (IDisplayBuffer disp in DisplayBuffers.Values)
                        {
                            if (frameStart < disp.BufferStartTime)
                            {
                                frameStart = disp.BufferStartTime;
                                frameEnd = frameStart + maxRecordSampleTime;
                            }
                            DisplayFrameEventArgs.ChannelFrame chan = disp.NewDisplayFrame(frameStart, frameEnd);
                            if (!chan.IsEmpty)
                            {
                                displayArgs.ChannelFrames.Add(chan);
                            }
                        }
                    }
                    if (displayArgs.ChannelFrames.Count == 0)
                    {
                        // With no channel data, subscribers are told to update only the time axis.
                        displayArgs.RefreshTimeOnly = true;
                    }
                }




            }

            AddDisplayEvent(displayArgs);
        }

        /// <summary>
        /// Each marker gets a frame from the local buffers, from a server lookup, or only its own
        /// data when neither source applies. All frames go out in one MarkerEvent, and any
        /// exception is logged instead of raising the event.
        /// </summary>
        internal virtual void ThrowMarkerFrameEvent(List<DisplayGroupMarker> MarkerToRefresh)
        {
            if (MarkerEvent == null)
            {
                return;
            }

            try
            {
				List<MarkerFrameEventArgs.MarkerFrame> MarkerFrames = new List<MarkerFrameEventArgs.MarkerFrame>();

				foreach (DisplayGroupMarker marker in MarkerToRefresh)
                {
                    // Inside the loop, so the group is connected before the first marker that
                    // needs it.
                    if (!connected)
                    {
                        ConnectGroup();
                    }

                    MarkerFrameEventArgs.MarkerFrame displayMarker;

                    // Markers showing the displayed value in SingleValue or MultiValuesArray are
                    // always served from the buffers, at BET instead of at their own position.
                    bool isLiveMarker = marker.ShowDisplayedValue && (this.DisplayMode == scopeDisplayModes.MultiValuesArray || this.DisplayMode == scopeDisplayModes.SingleValue);
                    //show last values if in live mode.

                    if (
                            isLiveMarker ||
                            (marker.TimePosition >= this.BST && marker.TimePosition <= this.BET) ||
                                ((this.DisplayMode == scopeDisplayModes.SingleValue || this.DisplayMode == scopeDisplayModes.MultiValuesArray) &&// MULTIFREQUENZ
                                    marker.TimePosition >= this.FST && marker.TimePosition <= this.FET)
                        )
                    {
						// Markers inside the buffered range, or in single-value modes inside the
						// current frame or showing the displayed value, are read from local
						// buffers. The branch below asks the server instead, and a marker outside
						// both gets a frame holding only the marker.
						displayMarker = new MarkerFrameEventArgs.MarkerFrame() { Marker = marker, Channels = new List<ClientChannel>(), Values = new List<object>(), Timestamps = new List<long>() };

						long sampleTime = marker.TimePosition;

						if (isLiveMarker) {
							sampleTime = this.BET;
						}

						foreach (var channel in marker.GetClientChannels().Where(x => this.DisplayBuffers.ContainsKey(x))) {
							// In MultiValuesArray and SingleValue the percentage overload ends in
							// PickChannelData(channel, timestamp), which in these modes returns
							// the value at each buffer's start, whatever the time.
							if (this.DisplayMode == scopeDisplayModes.MultiValuesArray) {// MULTIFREQUENZ
								displayMarker.Channels.Add(channel);
								Tuple<long, object> data = PickChannelData(channel, 1f);
								if (data != null)
								{
									displayMarker.Timestamps.Add(data.Item1);
									displayMarker.Values.Add(data.Item2);
								}
							}
							else if (this.DisplayMode == scopeDisplayModes.XT || this.DisplayMode == scopeDisplayModes.Fusion || this.DisplayMode == scopeDisplayModes.XY)
							{
								displayMarker.Channels.Add(channel);
								Tuple<long, object> data = PickChannelData(channel, sampleTime);
								if (data != null)
								{
									displayMarker.Timestamps.Add(data.Item1);
									displayMarker.Values.Add(data.Item2);
								}
							}
							else if(this.DisplayMode == scopeDisplayModes.SingleValue)
                            {
								displayMarker.Channels.Add(channel);
								Tuple<long, object> data = PickChannelData(channel, 1f);
								if (data != null)
								{
									displayMarker.Timestamps.Add(data.Item1);
									displayMarker.Values.Add(data.Item2);
									PickChannelData(channel, sampleTime);
								}
							}
						}
                    }
                    else if (baseGroup.Connected && ConnectedClient != null && ConnectedClient.State >= ScopeClientStates.RECORD && marker.GetClientChannels().Count > 0 && marker.TimePosition >= this.RecordStartTime && marker.TimePosition <= this.EndTime)
                    {
                        // A server lookup needs a connected base group, a client state of at least
                        // RECORD, channels on the marker, and a position within the recorded range.
                        displayMarker = baseGroup.PickServerData(marker);
                    }
                    else
                        displayMarker = new MarkerFrameEventArgs.MarkerFrame() { Marker = marker };

                    MarkerFrames.Add(displayMarker);
                }

                if (MarkerEvent != null)
                    MarkerEvent(this, new MarkerFrameEventArgs(MarkerFrames));
                
            }
            catch (Exception exc)
            {
                Logging.LoggingManager.LogLine(new ClientLog("Error on update Marker. -> " + exc.Message, Logging.Severity.Error, null, "Scope Client", null, this));
            }

        }

        /// <summary>
        /// Advances the live window after new data. It returns while the buffers end before the
        /// frame start. In live mode it moves DST..DET, repositions relative markers and refreshes
        /// the markers that are live or inside the frame. Then it raises the frame with clear when
        /// the frame starts at the window start, and trims the buffers to the window plus margins.
        /// </summary>
        internal virtual void NewDisplayFrameRoll()
        {
            if (this.BET < this.FST)
            {
                return;
            }

            if (Live)
            {
                long newET = this.DET;
                long newST = this.DST;

                if (displayMode == scopeDisplayModes.SingleValue)
                {
                    // SingleValue extends the end by the part of the window right of the marked
                    // position. Example: FET 10,000, width 4,000, SinglePosition 0.75 gives DET
                    // 11,000 and DST 7,000; other modes give 6,000..10,000.
                    newET = FET + (long)(UsedDisplayWidth * (1 - SinglePosition));
                }
                else
                {
                    newET = FET;
                }

                // The end is clamped to the record end only once it exceeds that end by more than
                // the tolerance, and then to the exact end.
                if (newET > parent.RecordStartTime + parent.RecordLength + NOTIFICATION_PUFFER_TIME)
                {
                    newET = parent.RecordStartTime + parent.RecordLength;
                }
                newST = newET - UsedDisplayWidth;

                if (newST < parent.StartTime)
                {
                    newST = parent.StartTime;
                    newET = newST + UsedDisplayWidth;
                }

                //Verschieben des Displays
                if (!this.FixedDisplayTimes)
                {
                    this.DST = newST;
                    this.DET = newET;
                }
                else
                {
                    // With fixed times the start stays and only the end follows, capped at
                    // EndTime.
                    long newDET = this.DST + UsedDisplayWidth;
                    if (this.EndTime < newDET)
                    {
                        newDET = this.EndTime;
                    }
                    this.DET = newDET;
                }
                RefreshRelativMarkerPositions();

                List<DisplayGroupMarker> liveonlyMarker;
                liveonlyMarker = clientMarkers.Where(x => (x.ShowDisplayedValue && Live) || (x.TimePosition >= FST && x.TimePosition <= FET)).ToList();
                this.ThrowMarkerFrameEvent(liveonlyMarker);
                

        }
            // Redraw the graph area.
            this.RaiseDisplayEvent(true, false, this.FST == this.DST, FST, FET);

            this.TrimDisplayBuffers(DST - maxRecordSampleTime - BufferDisplayOverhang, DET + maxRecordSampleTime + BufferDisplayOverhang);

        }

        protected void RefreshRelativMarkerPositions()
        {
            foreach(DisplayGroupMarker marker in clientMarkers)
            {
                RefreshRelativMarkerPositions(marker);
            }
        }

        /// <summary>
        /// Position is a percentage of the window. Example: DST 1,000, width 4,000, Position 25
        /// gives 2,000. With RelativeOnExistingDW and a buffer shorter than the width, BET − DST is
        /// the base instead: BET 3,000 gives 1,500.
        /// </summary>
        protected void RefreshRelativMarkerPositions(DisplayGroupMarker displayGroupMarker)
        {
            if (!displayGroupMarker.IsAbsolutePosition)
            {
                long ULL = UsedDisplayWidth;
                if (displayGroupMarker.RelativeOnExistingDW && this.BET - this.BST < ULL) // Ignore absolut recordset size if buffer is smaller, like reset elements or recieve is not started yet
                {
                    ULL = (this.BET - this.DST);
                }
                long newPosition = this.DST + (long)((ULL) * (displayGroupMarker.Position / 100d));
                displayGroupMarker.TimePosition = newPosition;
            }
        }
        

        /// <summary>
        /// When start-trigger mode was on, its change handler already clears the stop field, so the
        /// next assignment changes nothing and raises no TriggerModeChanged.
        /// </summary>
        private void ResetTriggermode()
        {
            StartDisplayTriggerMode = false;
            StopDisplayTriggerMode = false;
            this.LastClearWithTrigger_StartDisplay = 0;
        }

        /// <summary>
        /// Removes Buffer, Eventhandler, Live-Mode.
        /// </summary>
        internal void ReleaseAllBindings()
        {
            try
            {
                if (live)
                {
                    StopDisplay();
                }
                if (connected)
                {
                    DisconnectGroup();
                }

                ClearDisplayBuffers();
                DisplayBuffers.Clear();

                RemoveReciveGroup();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Only Ray Event if there are Listener for Event
        /// </summary>
        /// <param name="forward"></param>
        internal void RaiseDisplayEvent(bool forward, bool timesOnly, bool clear, long frameStart, long frameEnd)
        {
            if (DisplayEvent != null)
            {
                ThrowDisplayFrameEvent(forward, timesOnly, clear, frameStart, frameEnd);
            }
        }

        /// <summary>
        /// Vor Trigger - Start - Man Trigger Time finden and Stoppen
        /// </summary>
        /// <param name="triggerReleaseTime"></param>
        /// <param name="Clear"></param>
        internal virtual void AddTriggerTime(long triggerReleaseTime, bool Clear)
        {
            if (!ignoreTrigger)
            {
                if (triggerReleaseTime > EndTime)
                {
                    //no trigger-time known yet, so found new one
                    long LastKnownTrigger = triggerTime;
                    //explore last know trigger to decide if new trigger should be inserted into queue (drop double events)
                    if (openTriggerTimes.Count > 0)
                    {
                        LastKnownTrigger = openTriggerTimes[openTriggerTimes.Count - 1];
                    }
                    if ((triggerReleaseTime > LastKnownTrigger + data_frame_width))
                    {
                        openTriggerTimes.Add(triggerReleaseTime);
                    }
                }

                //start trigger steps
                if (live)
                {
                    ClearOpenTriggerTimes();
                    if (openTriggerTimes.Count > 0)
                    {
                        //now wait on stop-trigger
                        ClearWithTrigger_StopDisplay = Clear;
                        // Entering stop mode here already runs OnTriggerModeChanged, which
                        // retargets TriggerTime and sets the wait. The next two assignments then
                        // repeat that for the current head.
                        StopDisplayTriggerMode = true;
                        TriggerTime = openTriggerTimes[0];
                        WaitOnTrigger = true;
                    }

                }
            }
        }

        /// <summary>
        /// Handles a start trigger. Its effective time is release plus offset, and it is ignored
        /// when no stop-trigger is pending and it lies less than 2,000,000 after the last clearing
        /// start. Example: last clear 10,000,000 drops 11,000,000 but accepts 12,500,000. A clean
        /// chart restarts the window at the trigger; pending stop triggers up to it are dropped,
        /// and a clearing frame is queued.
        /// </summary>
        internal virtual void ResetTriggerTime(long triggerReleaseTime, long displayTriggerOffset, bool cleanChart)
        {
            if (!StopDisplayTriggerMode && this.LastClearWithTrigger_StartDisplay + 2000000 > triggerReleaseTime + displayTriggerOffset)
            {
                //Drop TriggerElapsedMark Event if trigger hasn't reconnected 
                return;
            }

            this.StartDisplayTriggerMode = true;
            if (cleanChart)
            {
                this.LastClearWithTrigger_StartDisplay = triggerReleaseTime + displayTriggerOffset;
            }

            this.StartDisplayTriggerElapsed = triggerReleaseTime + displayTriggerOffset;

            if (cleanChart && live && !ignoreTrigger)
            {
                // The window starts at the trigger, and the buffers keep one frame before the
                // release time and one window after it.
                this.DST = StartDisplayTriggerElapsed;
                DET = DST + UsedDisplayWidth; //not nesseary

                foreach (IDisplayBuffer db in DisplayBuffers.Values)
                {
                    db.TrimDisplayBuffer(triggerReleaseTime - data_frame_width, triggerReleaseTime + UsedDisplayWidth);
                }
            }

            if (!ignoreTrigger)
            {
                // Clearing and then possibly re-setting stop mode runs OnTriggerModeChanged each
                // time, so TriggerTime ends up at the first trigger after this start.
                StopDisplayTriggerMode = false;
                //continue wait on clock trigger
                while (openTriggerTimes.Count > 0 && openTriggerTimes[0] <= StartDisplayTriggerElapsed)
                {
                    openTriggerTimes.RemoveAt(0);
                }

                if (openTriggerTimes.Count > 0)
                {
                    StopDisplayTriggerMode = true;
                }

                if (live)
                {
                    this.FirstTriggerElapsed = false;
                    //release clock -> calc ST/ET
                    if (cleanChart == false && EndTime > DET)
                    {
                        DET = EndTime;
                        DST = DET - UsedDisplayWidth;
                    }
                    if (DST < BST)
                    {
                        DST = BST;
                    }

                    if (!clearWithTrigger_StopDisplay)
                    {

                        // Skipped when the stop trigger clears the display, because that path
                        // raises its own clearing frame at the trigger.
                        ThrowDisplayFrameEvent(true, false, true, DST, StartDisplayTriggerElapsed + UsedDisplayWidth);

                    }
                }
            }
            else
            {
                //throw clear event
                if(cleanChart)
                {
                    ThrowDisplayFrameEvent(true, false, true, DST, DET);
                }
            }
        }


        #region Discover Recorded Signals

        /// <summary>
        /// Status times are requested only outside live mode.
        /// </summary>
        internal void OrderStatusTimes()
        {
            if (!live)
            {
                baseGroup.OrderStatusTimes();
            }
        }

        #endregion

        #region Display commands

        public void ClearDisplay()
        {
            ClearDisplay(FET);
        }


        /// <summary>
        /// Restarts the window at the given time and raises the range DST..FET without the clear
        /// flag. It then moves the frame one data_frame_width forward and trims the buffers around
        /// the new window.
        /// </summary>
        public void ClearDisplay(long newStartTime)
        {
            DST = newStartTime;
            DET = DST + UsedDisplayWidth;
            RaiseDisplayEvent(true, false, false, DST, FET);

            FST = FET;
            FET = FST + data_frame_width;
            TrimDisplayBuffers(DST - maxRecordSampleTime - BufferDisplayOverhang, DET + maxRecordSampleTime + BufferDisplayOverhang);
        }

        #endregion

        #region display settings

        /// <summary>
        /// Sends samples_per_display from the last width setup, or 0 if none ran with bound
        /// channels.
        /// </summary>
        protected void ConnectGroup()
        {
            baseGroup.ConnectGroup(this.samples_per_display, displayMode);
            connected = true;
        }


        protected void DisconnectGroup()
        {
            baseGroup.DisconnectGroup();
            connected = false;
        }

		/// <summary>
		/// Set the a speed index in which you can force the display speed. 
		/// Index 0 = System decides according DisplayWidth. Index 1 (SpeedIndex > 1) is the minimum speed up to << RecordingLength / 2 >> which is the max speed needed as snap point to the whole display.
		/// But Speed will only be increased till Index 256.
		/// Used to prevent client queue overflow to stay in live mode without cutting display events until the Computer has reach its limited throughput of UI display.
		/// </summary>
		private int CurrentSpeedIndex
		{
			// Gives 0 after the first slow-down while recording, or when SpeedIndex is not
			// positive.
			get { return UseSpeedIndex ? SpeedIndex : 0; }
		}

		protected void ResetSlowDown()
        {
			UseSpeedIndex = SpeedIndex > 0;
			slower = 0;
			slowDelay = 0;
		}

		/// <summary>
		/// Acts only while recording. With a speed index the first call just drops the index; later
		/// calls raise the level, and level 4 stops the display. Example: SpeedIndex 3 stops on the
		/// fifth call, no index on the fourth. Below 4, the last width setup runs again so the
		/// display speed is chosen for the new level.
		/// </summary>
		private void SlowDown()
		{
			try
			{
				//groups without data dont have to timeout
				if (parent.State == ScopeClientStates.RECORD)
				{
					if (UseSpeedIndex)
					{
						UseSpeedIndex = false;
					}
					else
					{
						slower++;
					}
					slowDelay = 0;
					isOverload = false;

					if (slower >= 4)
					{
						StopDisplay();
					}
					else
					{

						switch (currentDisplayConfig)
						{
							case DisplayConfig.SetXYDisplayWidth:
								SetXYDisplayWidth(DisplayWidth, resolution);
								break;
							case DisplayConfig.SetArrayDisplayWidth:
								SetArrayDisplayWidth(DisplayWidth, resolution);
								break;
							case DisplayConfig.SetSingleDisplayWidth:
								SetSingleDisplayWidth(DisplayWidth);
								break;
                            case DisplayConfig.SetFusionDisplayWidth:
                                SetFusionDisplayWidth(DisplayWidth,minRecordSampleTime);
                                break;
							case DisplayConfig.SetFrameWidth:
								SetFrameWidth(DisplayWidth, resolution);
								break;
							case DisplayConfig.SetFrameWidthFrameCount:
								SetFrameWidth(DisplayWidth, (int)frames_per_display, resolution);
								break;
							case DisplayConfig.SetDisplayWidthHistorical:
								SetDisplayWidthHistorical(DisplayWidth, resolution);
								break;
							case DisplayConfig.SetFrameWidthHistorical:
								SetFrameWidthHistorical(DisplayWidth, resolution);
								break;
							case DisplayConfig.SetDisplayWidth:
							default:
								SetDisplayWidth(DisplayWidth, resolution);
								break;
						}
					}
				}
			}
			catch (Exception)
			{
				// Any failure while reconfiguring ends live display: slower goes past the stop
				// threshold, the display stops, and the server connection is dropped when the
				// client state is beyond REPLY.
				slower = 5;
				StopDisplay();
				if (parent.State > ScopeClientStates.REPLY)
				{
					parent.DisconnectServer();
				}
			}


		}

		#endregion

		#region Marker methods

		/// <summary>
		/// Subscribes to the marker's change events and loads its value at once. The handler skips
		/// markers that show the displayed value while live, because the live roll refreshes those.
		/// </summary>
		public virtual void BindMarker(DisplayGroupMarker marker)
        {
            marker.AbsolutePositionChanged += Marker_AbsolutePositionChanged;
            marker.ConnectedClientChannelsChanged += Marker_ConnectedClientChannelsChanged;
            marker.RelativeOnExistingDWChanged += Marker_RelativeOnExistingDWChanged;

            clientMarkers.Add(marker);

            // Load current value
            this.Marker_AbsolutePositionChanged(marker, null);
            
        }

        /// <summary>
        /// reload the values of all markers
        /// </summary>
        public void RefreshMarkerValues()
        {
            // Sends one MarkerEvent covering every bound marker.
            ThrowMarkerFrameEvent(clientMarkers);
        }

        public virtual void RefreshMarkerValues(DisplayGroupMarker marker)
        {
            this.Marker_AbsolutePositionChanged(marker, null);
        }

        public bool IsBind(DisplayGroupMarker marker)
        {
            return clientMarkers.Contains(marker);
        }

        /// <summary>
        /// Removes the marker and its handlers; no marker event follows.
        /// </summary>
        public void UnbindMarker(DisplayGroupMarker marker)
        {
            clientMarkers.Remove(marker);
            marker.AbsolutePositionChanged -= Marker_AbsolutePositionChanged;
            marker.ConnectedClientChannelsChanged -= Marker_ConnectedClientChannelsChanged;
            marker.RelativeOnExistingDWChanged -= Marker_RelativeOnExistingDWChanged;
        }

        #endregion

        #region Channel Methods

        /// <summary>
        /// Asks the receive group, not DisplayBuffers, whether the channel is bound.
        /// </summary>
        public bool IsBind(ClientChannel channel)
        {
            return baseGroup.IsBind(channel);
        }



        /// <summary>
        /// Bind a single channel.
        /// </summary>
        /// <param name="channel"> Channel with description already loaded </param>
        public virtual void BindChannel(ClientChannel channel)
        {
            if (channel == null)
            {
                throw new ScopeClientException(ScopeClientErrorCode.ChannelNotFound, "");
            }
            if (!parent.Channels.Contains(channel))
            {
                throw new ScopeClientException(ScopeClientErrorCode.ChannelNotFound, channel.Name);
            }

            bool oldLive = live;

            if (live)
            {
                //we release the old allocations
                StopDisplay();
            }
            if (connected)
            {
                this.DisconnectGroup();
            }

            BST = BET = 0; //clear old buffer for redraw

            if (!IsBind(channel))
            {
                baseGroup.BindChannel(channel, false);
                AddDisplayBuffer(channel);
            }
            // Copies the bounds without re-running the width setup, unlike UpdateMinMaxSampletime;
            // a later UpdateMinMaxSampletime then sees no change.
            if (baseGroup.MaxRecordSampleTime != maxRecordSampleTime || baseGroup.MinRecordSampleTime != minRecordSampleTime)
            {
                maxRecordSampleTime = baseGroup.MaxRecordSampleTime;
                minRecordSampleTime = baseGroup.MinRecordSampleTime;
            }

            if (oldLive)
            {
                this.TryRestartDisplay(DET);
            }

        }

        /// <summary>
        /// Binds an XY pair in XY mode only; both channels need the same target and the same sample
        /// time. Each channel is bound once, the pair is added once, and SetDisplayWidth runs again
        /// when the sample-time bounds change and a resolution is set.
        /// </summary>
        public void BindChannel(ClientChannel channelX, ClientChannel channelY)
        {
            if (displayMode != scopeDisplayModes.XY)
            {
                throw new ScopeClientException(ScopeClientErrorCode.ChannelInvalidOperation, channelX.Name);
            }
            if (channelX.Target != channelY.Target)
            {
                throw new ScopeClientException(ScopeClientErrorCode.ChannelInvalidParameter, channelX.Name);
            }
            if (channelX.TargetSampleTime != channelY.TargetSampleTime)
            {
                throw new ScopeClientException(ScopeClientErrorCode.ChannelInvalidSampleTime, channelX.Name);
            }
            if (channelX == null || channelY == null)
            {
                throw new ScopeClientException(ScopeClientErrorCode.ChannelNotFound, channelX.Name);
            }
            if (!parent.Channels.Contains(channelX) || !parent.Channels.Contains(channelY))
            {
                throw new ScopeClientException(ScopeClientErrorCode.ChannelNotFound, channelX.Name);
            }
            bool oldLive = live;

            if (live)
            {
                //we release the old allocations
                StopDisplay();
            }
            if (connected)
            {
                this.DisconnectGroup();
            }
            BST = BET = 0; //clear old buffer for redraw
            if (!IsBind(channelX))
            {
                baseGroup.BindChannel(channelX, false);
                AddDisplayBuffer(channelX);
            }
            if (!IsBind(channelY))
            {
                baseGroup.BindChannel(channelY, false);
                AddDisplayBuffer(channelY);
            }
            var pair = XYChannelPair.Any(x => x.channelX == channelX && x.channelY == channelY);
            if (!pair)
            {
                XYChannelPair.Add(new ST_XYChannelPair(channelX, channelY));
            }
            if (baseGroup.MaxRecordSampleTime != maxRecordSampleTime || baseGroup.MinRecordSampleTime != minRecordSampleTime)
            {
                maxRecordSampleTime = baseGroup.MaxRecordSampleTime;
                minRecordSampleTime = baseGroup.MinRecordSampleTime;
                if (resolution != 0)
                {
                    SetDisplayWidth(DisplayWidth, resolution);
                }
            }
            if (oldLive)
            {
                this.TryRestartDisplay(DET);
            }
        }

		/// <summary>
		/// Create a channel group.
		/// </summary>
		/// <param name="Channels"></param>
		/// <param name="index"> Index of the chanel with most fast cycletime to take most important sample timestamps or take max and min values on overview.</param>
		/// <returns></returns>
		private ChannelGroup CreateChannelGroup(IEnumerable<ClientChannel> Channels, int index)
		{
			// The group is built from the passed sequence; its equality decides which group
			// UnbindChannel removes later.
			List<ClientChannel> lChannels = new List<ClientChannel>(Channels);

			return new ChannelGroup(Channels, index);
		}

		public void BindChannel(params ClientChannel[] channels)
        {
            // Forms a group without a priority channel.
            BindChannel(channels, -1);
        }

        /// <summary>
        /// Only valid for Array mode.
        /// Bind channels and form a channelgroup which can contain min and max (two) values per sample. used in display frame event.        
        /// </summary>
        public void BindChannel(IEnumerable<ClientChannel> channels, int sampleTimePrioIndex = -1)
        {
            if(channels.Count() == 0)
            {
                return;
            }

			bool oldLive = live;

			if (live)
            {
                //we release the old allocations
                StopDisplay();
            }
            if (connected)
            {
                this.DisconnectGroup();
            }

            //create and add group
            ChannelGroup group = CreateChannelGroup(channels, sampleTimePrioIndex);
            group.Validate(DisplayMode, parent);
            // The first group with two or more channels switches compression on, which also clears
            // all buffers.
            if (ChannelGroups.Add(group) && this.CompressionMode == 0 && group.Channels.Count >= 2)
            {
                CompressionMode = 1;
            }

            //add all channels in group that are new
            foreach (ClientChannel channel in channels)
            {
                if (!IsBind(channel))
                {
                    baseGroup.BindChannel(channel, DataTypeConverter.IsDynamicSizeType(channel.Description.DataType)); //uses receiveMultiGroups
                    AddDisplayBuffer(channel);
                    BST = BET = 0; //clear old buffer for redraw
                }
            }
            UpdateMinMaxSampletime();

            if (oldLive)
            {
                this.TryRestartDisplay(DET);
            }
        }


		/// <summary>
		/// Builds a group equal to the one bound earlier and removes it. Compression goes back to 0
		/// when no group with two or more channels is left. A channel is unbound only if no
		/// remaining group holds it, and live display restarts only if buffers remain.
		/// </summary>
		public void UnbindChannel(IEnumerable<ClientChannel> channels, int sampleTimePrioIndex = -1)
		{
			bool oldLive = live;

			if (live)
			{
				//we release the old allocations
				StopDisplay();
			}
			if (connected)
			{
				this.DisconnectGroup();
			}

            ChannelGroup group = CreateChannelGroup(channels, sampleTimePrioIndex);

            //remove the cannelgroup
            if (ChannelGroups.Any(x => x == group))
            {
                if (ChannelGroups.Remove(group) && this.CompressionMode == 1)
                {
                    if (!ChannelGroups.Any(x => x.Channels.Count >= 2))
                    {
                        CompressionMode = 0;
                    }
                }
            }
            
		
			//remove only if not in any other group

			foreach (ClientChannel channel in channels)
			{

				var othercontainsch = ChannelGroups.Any(x => x.ContainsChannel(channel));

				if (!othercontainsch)
				{
					if (IsBind(channel))
					{
						baseGroup.UnbindChannel(channel); //uses receiveMultiGroups
						DelDisplayBuffer(channel);
					}
				}

			}

			UpdateMinMaxSampletime();

			if (oldLive && DisplayBuffers.Count > 0)
			{
				this.TryRestartDisplay(DET);
			}
		}


        /// <summary>
        /// Unbind a single channel.
        /// </summary>
        /// <param name="channel"></param>
        public void UnbindChannel(ClientChannel channel)
        {
            if (channel == null)
            {
                throw new ScopeClientException(ScopeClientErrorCode.ChannelNotFound, "BindChannel");
            }

            if (!IsBind(channel))
            {
                return;
            }

            bool oldLive = live;

            if (live)
            {
                //we release the old allocations
                StopDisplay();
            }
            if (connected)
            {
                this.DisconnectGroup();
            }

            baseGroup.UnbindChannel(channel);
            DelDisplayBuffer(channel);
            UpdateMinMaxSampletime();
            if (oldLive && DisplayBuffers.Count > 0)
            {
                this.TryRestartDisplay(DET);
            }

        }

        /// <summary>
        /// Removes the first matching pair. Each channel is then unbound only if no other pair uses
        /// it, and each of those calls stops and restarts the display on its own.
        /// </summary>
        public void UnbindChannel(ClientChannel channelX, ClientChannel channelY)
        {
            if (channelX == null)
            {
                throw new ScopeClientException(ScopeClientErrorCode.ChannelNotFound, "BindChannel");
            }
            if (channelY == null)
            {
                throw new ScopeClientException(ScopeClientErrorCode.ChannelNotFound, "BindChannel");
            }

            for (int i = 0; i < XYChannelPair.Count; i++)
            {
                ST_XYChannelPair st_xypair = XYChannelPair[i];
                if (st_xypair.channelX == channelX && st_xypair.channelY == channelY)
                {
                    XYChannelPair.RemoveAt(i);
                    break;
                }
            }
            bool containsx = false;
            bool containsy = false;
            foreach (ST_XYChannelPair xypair in XYChannelPair)
            {
                if (xypair.channelX == channelX || xypair.channelY == channelX)
                {
                    containsx = true;
                }
                if (xypair.channelX == channelY || xypair.channelY == channelY)
                {
                    containsy = true;
                }
            }
            if (!containsx)
            {
                this.UnbindChannel(channelX);
            }
            if (!containsy)
            {
                this.UnbindChannel(channelY);
            }
        }

        #endregion

        #region predefined displayMode settings
        /// <summary>
        /// Ceiling division for positive operands: 10/3 gives 4, 9/3 gives 3. A zero divisor throws
        /// DivideByZeroException.
        /// </summary>
        private long CeiledDevision(long Dividend, long Divisor)
        {
            long result = Dividend / Divisor;
            if (Dividend % Divisor != 0)
            {
                result++;
            }
            return result;
        }

        /// <summary>
        /// Takes the ceiling, then rounds down to a multiple of roundValue but not below it.
        /// Example: 1,000,000 / 1,000 gives 1,000; roundValue 300 gives 900, roundValue 5,000 gives
        /// 5,000. A zero roundValue makes the final division throw unless the ceiling is negative.
        /// </summary>
        private long CeiledRoundDivision(long Dividend, long Divisor, long roundValue)
        {
            long result = CeiledDevision(Dividend, Divisor);
            if (result < roundValue)
            {
                return roundValue;
            }
            return (result / roundValue) * roundValue;
        }

        /// <summary>
        /// The helper receives the width, the slow-down level and the active speed index, so each
        /// SlowDown can change the result.
        /// </summary>
        private long FindDisplaySpeed()
        {
            return DisplaySpeedHelper.FindDisplaySpeed(DisplayWidth, slower, CurrentSpeedIndex, currentDisplayConfig == DisplayConfig.SetDisplayWidthHistorical || currentDisplayConfig == DisplayConfig.SetFrameWidthHistorical);
        }

        /// <summary>
        /// Shared first step of SetDisplayWidth and SetDisplayWidthHistorical. It checks the live
        /// minimum against the requested width and raises the width to twice the shortest sample
        /// time. It rejects oversized resolutions, resets the trigger modes, stops and disconnects,
        /// and stores width and resolution. It returns whether the display was live, so the caller
        /// can restart after recomputing.
        /// </summary>
        private bool InitSetDisplayWidth(long displayWidth, uint resolution)
        {
            if (live && displayWidth < LiveDisplayWidthMinimum)
            {
                throw new ScopeClientException(ScopeClientErrorCode.DisplayWidthToSmall, displayWidth);
            }
            if (displayWidth < 2 * minRecordSampleTime)
            {
                displayWidth = 2 * minRecordSampleTime;
            }
            if (resolution > maxResolution)
            {
                throw new ScopeClientException(ScopeClientErrorCode.ResolutionToBig, resolution);
            }
            ResetTriggermode();
            bool live2 = live;
            if (live)
            {
                StopDisplay();
            }
            if (connected)
            {
                DisconnectGroup();
            }
            DisplayWidth = displayWidth;
            this.resolution = resolution;
            return live2;
        }

        /// <summary>
        /// The frame width comes from the speed helper but never exceeds the visible width; info
        /// frames use the same width.
        /// </summary>
        private void _SetDataFrameWidth()
        {
            long newWidth = FindDisplaySpeed();
            if (newWidth > UsedDisplayWidth)
            {
                newWidth = UsedDisplayWidth;
            }
            data_frame_width = newWidth;
            info_frame_time = newWidth;
        }

        /// <summary>
        /// Derives sample, frame and display counts from DisplayWidth, the resolution and the frame
        /// width. Example: width 10,000,000, resolution 1,000, minimum sample 1,000, frame 200,000
        /// gives sample 10,000, 1,000 samples per display, 50 frames per display, and finally 46
        /// samples per frame. The buffers are cleared and the display restarts if it was live.
        /// </summary>
        private void _SetDisplayWidth(bool wasLive)
        {
            // most width possible interval [usec] SampleWidth
            sample_width = CeiledRoundDivision(DisplayWidth, resolution, minRecordSampleTime);
            // for this width, how many samples?
            samples_per_display = CeiledDevision(DisplayWidth, sample_width);
            // so display = n * samples c = samples_per_display

            if (sample_width > data_frame_width)
            {
                ////we cant get data from the server in the given time, we will get data if possible
                samples_per_frame = (long)1;
                data_frame_width = sample_width;
                frames_per_display = samples_per_display;
            }
            else
            {
                // Otherwise the frame is rounded up to whole samples; that count matters here only
                // through data_frame_width and frames_per_display.
                samples_per_frame = CeiledDevision(data_frame_width, sample_width);
                data_frame_width = samples_per_frame * sample_width;
                frames_per_display = CeiledDevision(DisplayWidth, data_frame_width);
            }

            // The samples per frame are then overwritten with room for min/max pairs plus a
            // margin: 2 × (51,000 / 3000 + 3) = 40 in the example. In MultiValuesArray the value
            // is 1.
            samples_per_frame = displayMode == scopeDisplayModes.MultiValuesArray ? 1L : 2 * (data_frame_width / sample_width + (long)3);
            // Info frames never exceed the helper's maximum and are never shorter than the slowest
            // channel's sample time.
            info_frame_time = Math.Min(data_frame_width, DisplaySpeedHelper.MaxInfoFrameTime);
            if (info_frame_time < maxRecordSampleTime)
            {
                info_frame_time = maxRecordSampleTime;
            }

            //clear buffer   
            ClearDisplayBuffers();
            if (!FixedDisplayTimes)
            {
                // DST is moved only when it lies before the record start, and DET only together
                // with it.
                if (DST < parent.RecordStartTime)
                {
                    DST = parent.RecordStartTime;  // should be already set
                    DET = DST + UsedDisplayWidth;
                }
            }
            if (wasLive)
            {
                StartDisplay(DET);
            }
        }

        /// <summary>
        /// Runs SetDisplayWidth again whatever configured the group before, so currentDisplayConfig
        /// becomes SetDisplayWidth after any change of the bounds. Nothing runs while the
        /// resolution is 0.
        /// </summary>
        private void UpdateMinMaxSampletime()
        {
            if (maxRecordSampleTime != baseGroup.MaxRecordSampleTime || baseGroup.MinRecordSampleTime != minRecordSampleTime)
            {
                maxRecordSampleTime = baseGroup.MaxRecordSampleTime;
                minRecordSampleTime = baseGroup.MinRecordSampleTime;
                if (resolution > 0)
                {
                    SetDisplayWidth(DisplayWidth, resolution);
                }
            }
        }

        /// <summary>
        /// With no channels only the width and frame width are stored, and a display that was live
        /// stays stopped. Otherwise sizes are recomputed, the stream restarts and the
        /// single-position offset is sent again. The returned width may differ from the requested
        /// one.
        /// </summary>
        public virtual long SetDisplayWidth(long displayWidth, uint resolution)
        {

            bool wasLive = InitSetDisplayWidth(displayWidth, resolution);
            currentDisplayConfig = DisplayConfig.SetDisplayWidth;
            _SetDataFrameWidth();

            if (ConnectedChannels != 0) {
                
                _SetDisplayWidth(wasLive);
                _RefreshSinglePosition();
            }

            return this.DisplayWidth;
        }

        public long SetXYDisplayWidth(long displayWidth, uint resolution)
        {
            if (resolution == 0)
            {
                // A resolution of 0 is replaced by 120000.
                resolution = 120000;
            }
            // Unlike InitSetDisplayWidth, this path resets no trigger mode and does not check the
            // resolution against maxResolution.
            if (live && displayWidth < LiveDisplayWidthMinimum)
            {
                throw new ScopeClientException(ScopeClientErrorCode.DisplayWidthToSmall, displayWidth);
            }
            if (displayWidth < 2 * minRecordSampleTime)
            {
                displayWidth = (long)(2 * minRecordSampleTime);
            }
            currentDisplayConfig = DisplayConfig.SetXYDisplayWidth;
            bool wasLive = live;
            if (live)
            {
                StopDisplay();
            }
            if (connected)
            {
                DisconnectGroup();
            }

            //most width possible sample width [usec]
            if (minRecordSampleTime == 0)
            {
                // 10000 stands in as the sample width while no channel sample time is known.
                this.sample_width = 10000;
            }
            else
            {
                sample_width = minRecordSampleTime;
            }
            //check if resolution is suitable to display interval
            if (displayWidth / sample_width > resolution)
            {
                displayWidth = sample_width * resolution;
            }

            DisplayWidth = displayWidth;
            this.resolution = resolution;

            //find out data_frame_width

            if (Preferred_send_time == 0)
            {
                data_frame_width = FindDisplaySpeed();
            }
            else
            {
                // A preferred send time is used as the frame width, capped at the display width
                // and raised to the shortest sample time.
                data_frame_width = Preferred_send_time > displayWidth ? displayWidth : Preferred_send_time;
            }
            if (data_frame_width < minRecordSampleTime)
            {
                data_frame_width = minRecordSampleTime;
            }

            //for this width, how many samples?
            samples_per_display = displayWidth / sample_width;
            samples_per_frame = 2 * (data_frame_width / this.sample_width + (long)3);
            frames_per_display = displayWidth / data_frame_width;
            info_frame_time = DisplaySpeedHelper.MaxInfoFrameTime;

            //clear buffer            
            ClearDisplayBuffers();
            if (DST < parent.RecordStartTime && !FixedDisplayTimes)
            {
                DST = parent.RecordStartTime;
                DET = DST + displayWidth;
            }
            if (wasLive)
            {
                StartDisplay(DET);
            }

            return DisplayWidth;
        }

        /// <summary>
        /// Sizes a Fusion display from an explicit sample time (10000 when 0). The whole display is
        /// one frame's sample count at the maximum resolution. There is no live-minimum check or 2×
        /// clamp, and DST is reset even with FixedDisplayTimes.
        /// </summary>
        public long SetFusionDisplayWidth(long displayWidth,long sampleTime)
        {

            currentDisplayConfig = DisplayConfig.SetFusionDisplayWidth;

            bool wasLive = live;
            if (live)
            {
                StopDisplay();
            }
            if (connected)
            {
                DisconnectGroup();
            }

            //most width possible sample width [usec]
            if (sampleTime == 0)
            {
                this.sample_width = 10000;
            }
            else
            {
                sample_width = sampleTime;
            }
      
            DisplayWidth = displayWidth;
            this.resolution = (uint)this.MaxResolution;
          

            //find out data_frame_width

            if (Preferred_send_time == 0)
            {
                data_frame_width = FindDisplaySpeed();
            }
            else
            {
                data_frame_width = Preferred_send_time > displayWidth ? displayWidth : Preferred_send_time;
            }
            if (data_frame_width < sample_width)
            {
                data_frame_width = sample_width;
            }

            //for this width, how many samples?
            samples_per_display = displayWidth / sample_width;
            samples_per_frame = samples_per_display;
            frames_per_display = displayWidth / data_frame_width;

            info_frame_time = DisplaySpeedHelper.MaxInfoFrameTime;
            //clear buffer            
            ClearDisplayBuffers();
            if (DST < parent.RecordStartTime)
            {
                DST = parent.RecordStartTime;
                DET = DST + displayWidth;
            }
            if (wasLive)
            {
                StartDisplay(DET);
            }

            return DisplayWidth;
        }

        /// <summary>
        /// Stores the resolution and delegates to SetSingleDisplayWidth for all other sizes.
        /// </summary>
        public long SetArrayDisplayWidth(long displayWidth, uint resolution)
        {
            this.resolution = resolution;
            return SetSingleDisplayWidth(displayWidth);
        }

        /// <summary>
        /// One sample per frame. The frame width is preferred_send_time plus 1,000,000 per
        /// slow-down level, at least 1 and at most the display width. Example: preferred 0, level
        /// 2, width 5,000,000, minimum sample 1,000 gives frame and sample 2,000,000, 2 samples per
        /// display and 2 frames per display.
        /// </summary>
        public virtual long SetSingleDisplayWidth(long displayWidth)
        {
            if (live && displayWidth < LiveDisplayWidthMinimum)
            {
                throw new ScopeClientException(ScopeClientErrorCode.DisplayWidthToSmall, displayWidth);
            }
            if (displayWidth < 2 * minRecordSampleTime)
            {
                displayWidth = (long)(2 * minRecordSampleTime);
            }
            currentDisplayConfig = DisplayConfig.SetSingleDisplayWidth;
            bool wasLive = live;
            if (live)
            {
                StopDisplay();
            }
            if (connected)
            {
                DisconnectGroup();
            }

            DisplayWidth = displayWidth;
            resolution = (uint)this.maxResolution;
            long preferred = 0;
            preferred = this.preferred_send_time;

            //find out data_frame_width
            preferred = preferred + (1000000) * slower;

            if (preferred < 1)
            {
                preferred = 1;
            }

            data_frame_width = preferred;
            if (data_frame_width > DisplayWidth)
            {
                data_frame_width = DisplayWidth;
            }

            info_frame_time = data_frame_width;

            // With no channels, the width, resolution and frame width are stored, and a display
            // that was live stays stopped.
            if (ConnectedChannels == 0)
            {
                return DisplayWidth;
            }

            sample_width = data_frame_width;
            if (sample_width < minRecordSampleTime)
            {
                sample_width = minRecordSampleTime;
            }
            // (5) Anzahl der Abtastungen die auf der Zeitachse angezeigt werden nötig um die Zyklen korrekt anzuzeigen.
            samples_per_display = DisplayWidth / sample_width;

            // for this width, how many samples?
            if (sample_width > data_frame_width)
            {
                // we cant get data from the server in the given time, we will get data if possible
                data_frame_width = sample_width;
                frames_per_display = samples_per_display;
                samples_per_frame = (long)1;// how many datasamples are a dataframe
            }
            else
            {
                samples_per_frame = 1;     // (static) how many datasamples are a dataframe
                frames_per_display = DisplayWidth / data_frame_width;
            }

            // Info frames are bounded by the helper maximum, then raised to the slowest sample
            // time and to the helper minimum; the minimum is applied last and wins.
            info_frame_time = Math.Min(data_frame_width, DisplaySpeedHelper.MaxInfoFrameTime);
            if (info_frame_time < maxRecordSampleTime)
            {
                info_frame_time = maxRecordSampleTime;
            }
            if (info_frame_time < DisplaySpeedHelper.MinInfoFrameTime)
            {
                info_frame_time = DisplaySpeedHelper.MinInfoFrameTime;
            }

            //clear buffer            
            ClearDisplayBuffers();
            if (DST < parent.RecordStartTime)
            {
                DST = parent.RecordStartTime;  //[µs]
                DET = DST + displayWidth;
            }
            if (wasLive)
            {
                StartDisplay(DET);
            }

            _RefreshSinglePosition();

            return DisplayWidth;
        }


        /// <summary>
        /// Set a new display width, residuate in old display mode (displ_mode)
        /// </summary>
        /// <param name="displayWidth">display width in usec recommended: > 0.2s</param>
        /// <returns></returns>
        public long SetDisplayWidthHistorical(long displayWidth, uint resolution)
        {
            bool wasLive = InitSetDisplayWidth(displayWidth, resolution);
            currentDisplayConfig = DisplayConfig.SetDisplayWidthHistorical;

            //find out data_frame_width
            _SetDataFrameWidth();

            if (ConnectedChannels == 0)
            {
                return DisplayWidth;
            }
            _SetDisplayWidth(wasLive);
            return DisplayWidth;
        }

        /// <summary>
        /// Set the display width as a single frame.
        /// </summary>
        /// <param name="displayWidth"></param>
        /// <param name="resolution"></param>
        /// <returns></returns>
        public long SetFrameWidth(long displayWidth, uint resolution)
        {
            if (live && displayWidth < LiveDisplayWidthMinimum)
            {
                throw new ScopeClientException(ScopeClientErrorCode.DisplayWidthToSmall, displayWidth);
            }

            if (displayWidth < 2 * minRecordSampleTime)
            {
                displayWidth = (long)(2 * minRecordSampleTime);
            }
            if (resolution > maxResolution)
            {
                throw new ScopeClientException(ScopeClientErrorCode.ResolutionToBig, resolution);
            }
            currentDisplayConfig = DisplayConfig.SetFrameWidth;
            bool wasLive = live;
            if (live)
            {
                StopDisplay();
            }
            if (connected)
            {
                DisconnectGroup();
            }

            DisplayWidth = displayWidth;
            this.resolution = resolution;
            frames_per_display = (long)1;
            if (ConnectedChannels == 0)
            {
                return DisplayWidth;
            }

            sample_width = DisplayWidth / resolution;
            if (DisplayWidth % resolution != 0)
            {
                sample_width++;
            }
            if (sample_width < minRecordSampleTime)
            {
                sample_width = minRecordSampleTime;
            }
            samples_per_display = (long)1;
            samples_per_frame = (long)2 * (data_frame_width / sample_width + (long)3);
            data_frame_width = sample_width;
            info_frame_time = data_frame_width;

            //clear buffer            
            ClearDisplayBuffers();

            if (DST < parent.RecordStartTime)
            {
                DST = parent.RecordStartTime;  //[µs]
                DET = DST + displayWidth;
            }
            if (wasLive)
            {
                StartDisplay(DET);
            }
            return DisplayWidth;
        }

        /// <summary>
        /// Simple set the display properties, doesn't calculate anything
        /// </summary>
        /// <param name="frameWidth">Width of the frame, e.g. the send interval and width shown in the display at once</param>
        /// <param name="frames">could be set somewhere between 0..dispWidth / frameWidth -> not visible in event args: don't care</param>
        /// <param name="resolution">how many datapoints visibly should be shown, most important value, the sample rate will be calculated 
        /// down by server to the preferred resolution if more samples could be displayed in selected period (channels minSampleTime)</param>
        /// <returns></returns>
        public long SetFrameWidth(long frameWidth, int frames, uint resolution)
        {
            if (frameWidth < 2 * minRecordSampleTime)
            {
                frameWidth = (long)(2 * minRecordSampleTime);
            }
            long displayWidth = frameWidth * frames;
            if (resolution > maxResolution)
            {
                throw new ScopeClientException(ScopeClientErrorCode.ResolutionToBig, resolution);
            }
            currentDisplayConfig = DisplayConfig.SetFrameWidthFrameCount;
            bool wasLive = live;
            if (live)
            {
                StopDisplay();
            }
            if (connected)
            {
                DisconnectGroup();
            }

            DisplayWidth = displayWidth;
            this.resolution = resolution;
            data_frame_width = frameWidth;
            info_frame_time = frameWidth;
            frames_per_display = (long)frames;

            if (ConnectedChannels == 0)
            {
                return DisplayWidth;
            }

            sample_width = frameWidth / resolution;
            if (frameWidth % resolution != 0)
            {
                sample_width++;
            }
            if (sample_width < minRecordSampleTime)
            {
                sample_width = minRecordSampleTime;
            }
            samples_per_display = DisplayWidth / sample_width;
            if (DisplayWidth % sample_width != 0)
            {
                samples_per_display++;
            }
            samples_per_frame = (long)2 * (data_frame_width / sample_width + (long)3);

            //clear buffer    
            ClearDisplayBuffers();

            if (DST < parent.RecordStartTime)
            {
                DST = parent.RecordStartTime;
                DET = DST + displayWidth;
            }
            if (wasLive)
            {
                StartDisplay(DET);
            }
            return DisplayWidth;
        }



        /// <summary>
        /// Set the frame width as display width for historical data.
        /// </summary>
        /// <param name="frameWidth">frame width in usec recommended: > 0.1s</param>
        /// <returns></returns>
        public long SetFrameWidthHistorical(long frameWidth, uint resolution)
        {
            if (frameWidth < (long)(2 * minRecordSampleTime))
            {
                frameWidth = (long)(2 * minRecordSampleTime);
            }
            long displayWidth = frameWidth;

            if (resolution > maxResolution)
            {
                throw new ScopeClientException(ScopeClientErrorCode.ResolutionToBig, resolution);
            }
            currentDisplayConfig = DisplayConfig.SetFrameWidthHistorical;
            bool wasLive = live;
            if (live)
            {
                StopDisplay();
            }
            if (connected)
            {
                DisconnectGroup();
            }

            DisplayWidth = displayWidth;
            this.resolution = resolution;
            data_frame_width = frameWidth;
            info_frame_time = frameWidth;
            frames_per_display = 1;

            if (ConnectedChannels == 0)
            {
                return DisplayWidth;
            }

            sample_width = frameWidth / resolution;
            if (frameWidth % resolution != 0)
            {
                sample_width++;
            }
            if (sample_width < minRecordSampleTime)
            {
                sample_width = minRecordSampleTime;
            }
            samples_per_display = DisplayWidth / sample_width;
            if (DisplayWidth % sample_width != 0)
            {
                samples_per_display++;
            }
            if (resolution * minRecordSampleTime < DisplayWidth)
            {
                samples_per_display = 2 * samples_per_display;
            }
            samples_per_frame = (long)2 * (data_frame_width / sample_width + (long)3);

            //clear buffer            
            ClearDisplayBuffers();

            if (DST < parent.RecordStartTime)
            {
                DST = parent.RecordStartTime;  //[µs]
                DET = DST + displayWidth;
            }
            if (wasLive)
            {
                StartDisplay(DET);
            }
            return DisplayWidth;
        }

        #endregion

        #region Display Control

        /// <summary>
        /// Starts streaming so the window ends at the recorded end.
        /// </summary>
        public virtual void StartDisplay()
        {
            OrderStatusTimes();
            StartDisplayAtPosition(EndTime);
        }

        /// <summary>
        /// Does nothing in REPLY or later states, or when nothing has been recorded. Otherwise it
        /// clears the slow-down, starts and then reloads all marker values.
        /// </summary>
        public virtual void StartDisplayAtPosition(long endTime)
        {
            OrderStatusTimes();

            // Nothing is started in state REPLY or beyond (after a record), or when no data has been recorded yet.
            if (this.parent.State >= ScopeClientStates.REPLY || this.parent.EndTime <= this.parent.StartTime)
            {
                return;
            }
            this.ResetSlowDown();

            this.StartDisplay(endTime);

			//The first notification arieved at some point, now retrive the marker values.
			this.RefreshMarkerValues();

		}

		/// <summary>
		/// Starts live streaming with the window ending at displayEndTime. It loads the history for
		/// that window through Goto and queues one clearing frame for it. It then sets the first
		/// streaming frame, arms pending triggers and asks the server to stream; Live is set last,
		/// so LiveEvent follows the server start. Widths below the live minimum and groups without
		/// channels throw.
		/// </summary>
		internal virtual void StartDisplay(long displayEndTime)
        {
            if(UsedDisplayWidth < LiveDisplayWidthMinimum)
			{
                throw new ScopeClientException(ScopeClientErrorCode.DisplayWidthToBig, UsedDisplayWidth);
			}

            if (live)
            {
                StopDisplay();
            }

            if (!connected)
            {
                ConnectGroup();
            }
            if (DisplayBuffers.Count == 0)
            {
                throw new ScopeClientException(ScopeClientErrorCode.NoElementConnected, "DisplayGroup");
            }
            ResetTriggermode();

            DET = displayEndTime;
            // The end is clamped to the recorded end unless the window already spans exactly the
            // used width. Example: EndTime 10,000, DST 5,000, width 6,000 keeps 11,000.
            if (DET > EndTime && DET - DST != UsedDisplayWidth)
            {
                DET = EndTime;
            }
            if (!FixedDisplayTimes)
            {
                DST = DET - (long)(UsedDisplayWidth * SinglePosition);
            }

            long start = DST;
            if (DST < RecordStartTime)
            {
                start = RecordStartTime;
                // Nothing starts when no data lies after the record start.
                if (EndTime - start <= 0)
                {
                    return;
                }
            }
            // Goto is allowed here because any live state was ended above.
            Goto(start);


            FST = start;
            FET = DET;
            ThrowDisplayFrameEvent(true, false, true, FST, FET);




            // The first streaming frame follows the drawn window, pulled back when it passes the
            // recorded or buffered end, and never before the group start.
            FST = FET;
            FET = FST + data_frame_width;
            if (FET > EndTime)
            {
                FET = EndTime;
                FST = FET - data_frame_width;
            }
            if (FST > this.BET)
            {
                FST = BET;
                FET = FST + data_frame_width;
            }
            if (FST < baseGroup.StartTime)
            {
                FST = baseGroup.StartTime;
            }
            // In MultiValuesArray, frames start on multiples of the frame width from record
            // start. With record start 0 and width 100, FST 250 becomes 200.
            if (this.DisplayMode == scopeDisplayModes.MultiValuesArray && (FST - this.RecordStartTime) % this.data_frame_width > 0)
            {
                FST -= (FST - this.RecordStartTime) % this.data_frame_width;
            }

            //ref: TRIGGERMODE
            while (openTriggerTimes.Count > 0 && (Int64)openTriggerTimes[0] <= DET)
            {
                openTriggerTimes.RemoveAt(0);
            }
            if (openTriggerTimes.Count > 0)
            {
                StopDisplayTriggerMode = true;
            }

            FET = FST + data_frame_width;

            // start at first frame and calculate times
            if (displayMode == scopeDisplayModes.SingleValue)
            {
                // SingleValue streams from the record end; the other modes stream from the
                // next frame start.
                baseGroup.StartDisplay(EndTime, data_frame_width, info_frame_time, sample_width, samples_per_frame, DisplayWidth, Preferred_send_time);
            }
            else
            {
                baseGroup.StartDisplay(FST, data_frame_width, info_frame_time, sample_width, samples_per_frame, DisplayWidth, Preferred_send_time);
            }
            Live = true;

        }

        /// <summary>
        /// A failed restart is logged, and the display stays stopped.
        /// </summary>
        internal virtual void TryRestartDisplay(long position)
        {
            try
            {
                this.StartDisplay(position);
            }
            catch (Exception exc)
            {
                ClientLog.LogError(string.Format("An error occured on restart Display: '{0}'", exc));
            }
        }

        /// <summary>
        /// Clearing stop-trigger mode runs OnTriggerModeChanged, and the server stream stops only
        /// if live. Errors are ignored, and Live is set false in every case, so LiveEvent fires
        /// even when the display was already stopped.
        /// </summary>
        public void StopDisplay()
        {
            try
            {
                StopDisplayTriggerMode = false;

                if (live)
                {
                    baseGroup.StopDisplay();
                }
            }
            catch (Exception)
            {
                // ignore
            }
            Live = false;
        }


        /// <summary>
        /// Redraws the current window from recorded data: stop, connect, reload through Goto, set
        /// the frame, refresh markers, and restart if it was live. Nothing happens without channels
        /// or while the server is resetting.
        /// </summary>
        public void GetDisplay()
        {
            if (ConnectedChannels == 0)
            {
                return;
            }
            if (parent.State == ScopeClientStates.SERVERRESET)
            {
                return;
            }
            lock (this)
            {
                bool wasLive = live;
                if (wasLive)
                {
                    StopDisplay();
                }
                if (!connected)
                {
                    ConnectGroup();
                }

                if (!FixedDisplayTimes && DST < RecordStartTime)
                {
                    DST = RecordStartTime;
                }

                Goto(DST);
                if (displayMode == scopeDisplayModes.SingleValue)
                {
                    // In SingleValue the frame is the overlap of buffer and window, for example
                    // buffer 800..1,900 and window 1,000..2,000 give 1,000..1,900.
                    if (BST < DST)
                    {
                        FST = BST;
                    }
                    else
                    {
                        FST = DST;
                    }
                    if (BET < DET)
                    {
                        FET = BET;
                    }
                    else
                    {
                        FET = DET;
                    }
                }
                else
                {
                    FST = DST;
                    FET = DET;
                }
                RefreshMarkerValues();

                // When it was live, the restart queues its own clearing frame, so none is queued
                // here.
                if (!wasLive)
                {
                    ThrowDisplayFrameEvent(true, false, true, FST, FET);
                }
                if (FixedDisplayTimes)
                {
                    if (wasLive)
                    {
                        StartDisplayAtPosition(DET);
                    }
                }
                else
                {
                    if (wasLive)
                    {
                        StartDisplay();
                    }
                }
            }
        }

        /// <summary>
        /// Send a frame forward or backward.
        /// </summary>
        /// <param name="forward">indicates the send direction: true = forward, false = backwards</param>
        /// <param name="space">80020 us = 80 ms</param>
        public virtual void GetFrame(bool forward, long space)
        {
            if (live)
            {
                throw new ScopeClientException(ScopeClientErrorCode.SendGroupLiveMode, "GetFrame");
            }
            if (!connected)
            {
                ConnectGroup();
            }
            if (space < sample_width)
            {
                throw new ScopeClientException(ScopeClientErrorCode.TimeValueOutOffRange, String.Format("Sampletime ({0}) < getFrameSize ({1})", sample_width, space));
            }
            if (space > UsedDisplayWidth)
            {
                throw new ScopeClientException(ScopeClientErrorCode.TimeValueOutOffRange, String.Format("getFrameSize ({0}) > displayWidth ({1})", space, UsedDisplayWidth));
            }

            bool wasLive = live;
            if (wasLive)
            {
                StopDisplay();
            }

            if (forward)
            {
                if (DST < RecordStartTime)
                {
                    DST = RecordStartTime;
                }
                Goto(DST + space);
                // In SingleValue the forward frame spans buffer and window together: the earlier
                // start and the later end.
                if (displayMode == scopeDisplayModes.SingleValue)
                {
                    if (BST < DST)
                    {
                        FST = BST;
                    }
                    else
                    {
                        FST = DST;
                    }
                    if (BET > DET)
                    {
                        FET = BET;
                    }
                    else
                    {
                        FET = DET;
                    }
                }
                else
                {
                    FST = DST;
                    FET = DET;
                }
            }
            else
            {
                if (displayMode == scopeDisplayModes.MultiValuesArray || displayMode == scopeDisplayModes.SingleValue)
                {
                    // The start is raised first so the step cannot go before the record start.
                    // Example: record start 0, DST 300, space 500 moves to 0.
                    if (DST < RecordStartTime + space)
                    {
                        DST = RecordStartTime + space;
                    }

                    Goto(DST - space);
                    DET = this.DST + UsedDisplayWidth;
                    if (DET > EndTime)
                    {
                        DET = EndTime;
                    }

                    if (BST < DST)
                    {
                        FST = BST;
                    }
                    else
                    {
                        FST = DST;
                    }
                    if (BET > DET + space)
                    {
                        FET = BET;
                    }
                    else
                    {
                        FET = DET + space;
                    }

                    if (FST < RecordStartTime)
                    {
                        FST = RecordStartTime;
                    }
                }
                else
                {
                    if (DST < RecordStartTime + space)
                    {
                        DST = RecordStartTime + space;
                    }
                    //send back to the former point
                    Goto(DST - space);
                    // Other modes raise only the stepped-over slice DST..DST + space.
                    FST = DST;
                    FET = DST + space;
                }
            }
            // send out the data
            ThrowDisplayFrameEvent(forward, false, false, FST, FET);
            RefreshRelativMarkerPositions();

            if (wasLive)
            {
                StartDisplay();
            }
        }

        /// <summary>
        /// Get from the history the time vector for the values recorded in the internal buffer.
        /// No true synchronization guaranteed.
        /// <br /> e.g. you can find present records.
        /// </summary>
        public void GetTimes()
        {
            if (DisplayEvent != null)
            {
                DisplayEvent(this, new DisplayFrameEventArgs(true, true, false, RecordStartTime, EndTime, Position));
            }
        }

        /// <summary>
        /// Goto a specific position, only refresh
        /// </summary>
        /// <param name="position"></param>
        public virtual void GotoSF(long position)
        {
            long OST = DST;
            long OET = DET;
            long OBST = BST;
            long OBET = BET;
            Goto(position);
            OST = Math.Max(OST, OBST);
            OET = Math.Min(OET, OBET);
            if (DST == OST && DET == OET)
            {

                //no change
                return;
            }
            if ((DST >= OET) || (DET <= OST))
            {
                //no overlapping old values or spare time-> reload
                GetDisplay();
            }
            else if ((DST < OST && DET > OET))
            {
                //overlapping values
                GetDisplay();
            }
            else
            {
                bool forward=true;
                long newStart = OST;
                long newEnd = OET;
                if ((DST > OST && DET > OET))
                {
                    //overlaping area left-> shift display to left
                    forward = true;
                    newStart = OET;
                    newEnd = DET;
                }
                else if ((DST < OST && DET < OET))
                {
                    //overlaping area right->shift display to right
                    forward = false;
                    newStart = DST;
                    newEnd = OST;
                }
                //render only new events
                ThrowDisplayFrameEvent(forward, false, false, newStart, newEnd);

            }
        }

        /// <summary>
        /// Goto a specific position
        /// </summary>
        /// <param name="position"></param>
        public virtual void Goto(long position, bool setTimesOnly = false)
        {
            if (!setTimesOnly)
            {
                if (live)
                {
                    throw new ScopeClientException(ScopeClientErrorCode.SendGroupLiveMode, "GetFrame");
                }
                if (!connected)
                {
                    ConnectGroup();
                }
                if (!FixedDisplayTimes)
                {
                    if (position < RunStarttime)
                    {
                        throw new ScopeClientException(ScopeClientErrorCode.TimeValueOutOffRange, String.Format("position ({0}) < startTime ({1})", position, RecordStartTime));
                    }
                }
            }
            if (ConnectedChannels == 0)
            {
                return;
            }
            ResetTriggermode();

            DST = position;
            DET = position + UsedDisplayWidth;

            if (DST > EndTime)
            {
                DST = EndTime;
            }
            if (DET > EndTime)
            {
                DET = EndTime;
            }

            if (!setTimesOnly)
            {
                Goto_OrderData();
            }
            TrimDisplayBuffers(DST - maxRecordSampleTime - BufferDisplayOverhang, DET + maxRecordSampleTime + BufferDisplayOverhang);
        }

        protected virtual void Goto_OrderData()
        {
            // Without overlap, or in the unordered modes, the buffers are cleared and the window
            // is ordered in full, at least a whole width in SingleValue and one frame otherwise.
            if (DET < BST || BET < DST || DisplayMode ==  scopeDisplayModes.MultiValuesArray || DisplayMode == scopeDisplayModes.SingleValue)
            {
                ClearDisplayBuffers();
                long frameEnd = DET - DST;
                if (displayMode == scopeDisplayModes.SingleValue)
                {
                    if (frameEnd < UsedDisplayWidth)
                    {
                        frameEnd = UsedDisplayWidth;
                    }
                }
                else
                {
                    if (frameEnd < data_frame_width)
                    {
                        frameEnd = data_frame_width;
                    }
                }
                OrderData(DST, DST + frameEnd);
            }
            else
            {
                // Otherwise only the missing edges are ordered. Example: buffer 1,000..5,000,
                // window 3,000..7,000, frame 500 orders 5,000..7,000 plus the overhang. Window
                // 500..4,000 with record start 0 orders 500 − overhang..1,000.
                if (DET >= BET)
                {
                    long endTime = DET - BET;
                    if (endTime < data_frame_width)
                    {
                        endTime = data_frame_width;
                    }
                    OrderData(DET - endTime, DET + BufferDisplayOverhang);
                }
                long start = DST;
                if (DST < RecordStartTime)
                {
                    start = RecordStartTime;
                }
                if (start < BST)
                {
                    long frameStart = BST - start;
                    if (frameStart < data_frame_width)
                    {
                        frameStart = data_frame_width;
                    }

                    if (displayMode == scopeDisplayModes.SingleValue || DisplayMode == scopeDisplayModes.MultiValuesArray)
                    {
                        OrderData(start - minRecordSampleTime, start + frameStart - minRecordSampleTime);
                    }
                    else
                    {
                        OrderData(start - BufferDisplayOverhang, start + frameStart);
                    }
                }
            }

        }

        //longer buffer in roll Mode to catch slower trigger elements
        private long BufferDisplayOverhang
        {
            get { return (long)(UsedDisplayWidth * ((ExpandedBuffer - 1) / 2)); }
        }

        /// <summary>
        /// Maps a fraction of the window to a time: DST 1,000, width 4,000 and 0.5 give 3,000.
        /// </summary>
        public Tuple<long, object> PickChannelData(ClientChannel channel, float percentValue)
        {
            return PickChannelData(channel, this.DST + (long)(UsedDisplayWidth * percentValue));
        }


        /// <summary>
        /// Asks the server for one value and returns it only when exactly one value and one
        /// timestamp come back.
        /// </summary>
        public Tuple<long, object> PickDataAndTime(long timeStamp, ClientChannel clientChannel)
        {

            var result = baseGroup.PickServerData(timeStamp, clientChannel, 0);
            if (((object[])result.Values).Length == 1 && result.Timestamps.Length == 1)
            {
                return new Tuple<long, object>(result.Timestamps[0], ((object[])result.Values)[0]);
            }
            else return null;
        }

         /// <summary>
         /// Same lookup with a value offset passed to the server, and a null result gives null.
         /// </summary>
         public Tuple<long, object> PickDataAndTime(long timeStamp, long valueOffset, ClientChannel clientChannel)// also offset e.g. -15000000 = minus 15s => to access data before current clock everytime
        {

            var result = baseGroup.PickServerData(timeStamp, clientChannel, valueOffset);
            if (result != null && ((object[])result.Values).Length == 1 && result.Timestamps.Length == 1)
            {
                return new Tuple<long, object>(result.Timestamps[0], ((object[])result.Values)[0]);
            }
            else return null;
        }

        /// <summary>
        /// Gives null below RECORD, in INVALID or CONFIG, and for unbound channels. The unordered
        /// modes ignore the time and return the value at the buffer start. The other modes answer
        /// only inside BST..BET.
        /// </summary>
        public Tuple<long, object> PickChannelData(ClientChannel channel, long timeStamp)
        {
            if (this.parent.State == ScopeClientStates.INVALID || this.parent.State == ScopeClientStates.CONFIG)
            {
                return null;
            }
            if (this.parent.State < ScopeClientStates.RECORD)
            {
                return null;
            }
            if (!DisplayBuffers.ContainsKey(channel))
            {
                return null;
            }

            if (this.DisplayMode == scopeDisplayModes.MultiValuesArray || displayMode == scopeDisplayModes.SingleValue)// Mults
            {
                //return value at beginning of recent frame not at user-input position -> no overload on zooming or idle config changes
                var v = DisplayBuffers[channel];
                object d = v.PickData(v.BufferStartTime, Live);
                return new Tuple<long, object>(v.BufferStartTime, d);
            }
            else if (timeStamp >= BST && timeStamp <= BET)
            {
                return new Tuple<long, object>(timeStamp, DisplayBuffers[channel].PickData(timeStamp, Live));
            }
            else
            {
                 return null;
            }
        }

        /// <summary>
        /// Reconfigures this group for a Fusion width of the range, binds and connects the channel,
        /// orders the range and reads it back. It unbinds and disconnects afterwards, even if the
        /// channel was bound before. This stops live display and replaces the width setup. Errors
        /// while ordering are ignored, and the result is null.
        /// </summary>
        public SingleChannelFrame PickChannelData(ClientChannel channel, long start, long end)
        {
            SingleChannelFrame result = null;
            if (this.parent.Channels.Contains(channel))
            {
                SetFusionDisplayWidth(end - start, channel.TargetSampleTime);

                this.BindChannel(channel);
                ConnectGroup();
                
                try
                {
                    OrderData(start, end);

                    if (this.DisplayBuffers.ContainsKey(channel))
                    {
                        result = DisplayBuffers[channel].NewDisplayFrame2(start, end);
                    }
                }
                catch
                {}

                this.UnbindChannel(channel);
                DisconnectGroup();
            }

            return result;
        }


        /// <summary>
        /// Gives 0 outside RECORD-or-later states; an unbound channel makes the dictionary indexer
        /// throw KeyNotFoundException.
        /// </summary>
        public long PickChannelTime(ClientChannel channel, int idx)
        {

            if (this.parent.State == ScopeClientStates.INVALID || this.parent.State == ScopeClientStates.CONFIG)
            {
                return 0;
            }
            if (this.parent.State < ScopeClientStates.RECORD)
            {
                return 0;
            }
            return DisplayBuffers[channel].PickTime(idx, DST);
        }

        /// <summary>
        /// Reads the current window from one buffer. An empty group gives a default frame, and
        /// states below RECORD throw.
        /// </summary>
        public DisplayFrameEventArgs.ChannelFrame GetChannelDisplay(ClientChannel Channel)
        {
            if (this.parent.State < ScopeClientStates.RECORD)
            {
                throw new ScopeClientException(ScopeClientErrorCode.ClientStateInvalid, parent.State);
            }
            if (DisplayBuffers.Count == 0)
            {
                return new DisplayFrameEventArgs.ChannelFrame();
            }

            return DisplayBuffers[Channel].NewDisplayFrame(DST, DET);
        }

        /// <summary>
        /// Same checks as GetChannelDisplay, then pairs the two channels over the current window.
        /// </summary>
        public DisplayFrameEventArgs.ChannelFrame? GetXYChannelDisplay(ClientChannel xChannel, ClientChannel yChannel)
        {
            if (this.parent.State < ScopeClientStates.RECORD)
            {
                throw new ScopeClientException(ScopeClientErrorCode.ClientStateInvalid, this.parent.State);
            }
            if (DisplayBuffers.Count == 0)
            {
                return new DisplayFrameEventArgs.ChannelFrame();
            }
            long startTime = this.DST;
            long endTime = this.DET;

            return GetChannelFrame(xChannel, yChannel, startTime, endTime);
        }

        #endregion

        #region interne Eventhadling
        /// <summary>
        /// gets called when user wants to display an interval - this shall be
        /// reduced to the time the user really wants the interval
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnFrameInfoEvent(object sender, FrameInfoEventArgs e)
        {
            // we don't want SendAfterStopEvents! EndTime needs to be sorted at this point, so it dont makes sense to go.
            if (e.GroupHandle != baseGroup.Handle)
            {
                return;
            }
            
            // In live mode info events are ignored when info and data frames have equal width;
            // otherwise a times-only event is queued for the current record range.
            if (live)
            {
                if (this.data_frame_width == this.info_frame_time)
                {
                    return;
                }
            }
            
            this.AddDisplayEvent(new DisplayFrameEventArgs(true, true, false, RecordStartTime, EndTime, Position));
        }



        /// <summary>
        /// Handles each streamed frame. It ignores other groups and, outside live, frames outside
        /// the window. An end time of 0 triggers slow-down or stop, and frames ending before the
        /// buffered end are skipped. New data is appended and BET moved, and one of four branches
        /// runs: stop trigger rolling, stop trigger clearing, start trigger, or normal roll. The
        /// finally block sets the next frame even after the early returns inside the try.
        /// </summary>
        protected virtual void OnFrameDataEvent(object sender, FrameDataEventArgs e)
        {
            if (e.GroupHandle != baseGroup.Handle)
            {
                return;
            }
            try
            {
                if (!live)
                {
                    if (e.FrameStartTime > DET || e.FrameEndTime < DST)
                    {
                        return;
                    }
                }
                // Sleep(400) blocks the thread delivering the frames. From level 3 on, live
                // display stops and UnexpectedStopEvent fires instead.
                if (e.FrameEndTime == 0)
                {
                    if (slower < 3)
                    {
                        Thread.Sleep(400);
                        SlowDown();
                        //theory: it is wrong to slow done on 0 received frames, because the failure maybe caused by the graphics displaying
                    }
                    else
                    {
                        StopDisplay();
                        if (UnexpectedStopEvent != null)
                            UnexpectedStopEvent(this, EventArgs.Empty);
                    }
                }

                // here we want SendAfterStopEvents, to get the last events after DisplayGroup has stopped
                if (e.FrameEndTime < BET)
                {
                    return;
                }
                // is this the first sample we are buffering?
                foreach (var channelFrame in e.ChannelFrames)
                {
                    if (channelFrame.Times.Length > 0)
                    {
                        // Frames for channels without a buffer throw KeyNotFoundException, which
                        // leaves through the finally block to the caller.
                        DisplayBuffers[channelFrame.Channel].AddDisplayFrame(channelFrame);
                        if(DisplayMode == scopeDisplayModes.SingleValue)
                        {
                            // In SingleValue the frame follows the end of the last buffered
                            // channel.
                            FET = DisplayBuffers[channelFrame.Channel].BufferEndTime;
                            FST = FET - data_frame_width;
                        }
                    }
                }

                //globaler Zeiger: yeah, append new sample timestamps at right end
                BET = e.FrameEndTime;
                if (BST == 0)
                {
                    BST = e.FrameStartTime;
                }


                //ref: TRIGGERMODE
                FirstTriggerElapsed |= BET >= TriggerTime;

                // Stop trigger without clearing: before the trigger arrives only times are sent.
                // Once BET reaches it, the window ends at the trigger, XT and XY get a clearing
                // frame, older data is trimmed, and the next trigger is taken, or waiting ends.
                if (StopDisplayTriggerMode & !ClearWithTrigger_StopDisplay & firstTriggerElapsed & !StartDisplayTriggerMode)// ohne loeschen					
                {
                    if (waitOnTrigger && BET >= triggerTime)
                    {
                        DET = TriggerTime;
                        DST = DET - UsedDisplayWidth;

                        if (DisplayMode == scopeDisplayModes.XT || DisplayMode == scopeDisplayModes.XY)
                        {
                            ThrowDisplayFrameEvent(true, false, true, DST, DET);
                        }

                        FST = DET;
                        FET = FST + data_frame_width;

                        this.TrimBufferStart(DST - maxRecordSampleTime - BufferDisplayOverhang);

                        // Fusion restarts streaming at the trigger, because StopDisplay cleared
                        // stop mode.
                        if (DisplayMode == scopeDisplayModes.Fusion)
                        {
                            //restart frame as trigger event.
                            this.StopDisplay();
                            this.StartDisplay(DET);
                                
                            triggerTime = DET;
                            stopDisplayTriggerMode = true; //avoids drawing all time events again.
                        }

                        //the Graph should be updated at next cycle
                        while (openTriggerTimes.Count > 0 && (Int64)openTriggerTimes[0] <= DET)
                        {
                            openTriggerTimes.RemoveAt(0);
                        }
                        if (openTriggerTimes.Count > 0)
                        {
                            this.TriggerTime = openTriggerTimes[0];
                        }
                        else
                        {
                            WaitOnTrigger=false;
                        }
                    }
                    else
                    {
                        ThrowDisplayFrameEvent(true, true, false, FST, FET);
                    }

                }
                else if (StopDisplayTriggerMode & ClearWithTrigger_StopDisplay & firstTriggerElapsed & live & !StartDisplayTriggerMode)//clear display
                {
                    if (waitOnTrigger)
                    {
                        DET = TriggerTime;
                        DST = DET - UsedDisplayWidth;
                        FST = EndTime;
                        FET = FST + data_frame_width;
                        ClearDisplayBuffers();
                        TrimDisplayBuffers(DST - maxRecordSampleTime - BufferDisplayOverhang, DET + maxRecordSampleTime + BufferDisplayOverhang);

                        while (openTriggerTimes.Count > 0 && (Int64)openTriggerTimes[0] <= DET)
                        {
                            openTriggerTimes.RemoveAt(0);
                        }

                        if (openTriggerTimes.Count > 0)
                        {
                            TriggerTime = openTriggerTimes[0];
                        }
                        else
                        {
                            WaitOnTrigger = false;
                        }
                        this.ThrowDisplayFrameEvent(true, false, true, DST, DET);

                    }
                    else
                    {
                        FST = FET;
                        FET = FST + data_frame_width;
                        if (FST < this.DET)
                        {
                            RaiseDisplayEvent(true, false, false, FST, FET);
                        }
                        else
                        {
                            RaiseDisplayEvent(true, true, false, FST, FET);
                        }
                    }
                }
                else if (StartDisplayTriggerMode && LastClearWithTrigger_StartDisplay == DST)
                {
                    RaiseDisplayEvent(true, false, false, FST, FET);

                    if (this.StartDisplayTriggerElapsed + this.UsedDisplayWidth <= FET)
                    {
                        StartDisplayTriggerMode = false;
                    }

                    FST = FET;
                    FET = FST + data_frame_width;
                }
                else
                {
                    // With fixed times the frame is kept inside DST..DST + width.
                    if (FixedDisplayTimes)
                    {
                        if (FST < DST)
                        {
                            FST = DST;
                        }
                        if (FET > DST + UsedDisplayWidth)
                        {
                            FET = DST + UsedDisplayWidth;
                        }
                    }
                    switch (displayMode)
                    {
                        case scopeDisplayModes.XT:
                        case scopeDisplayModes.XY:
                            // XT and XY frames start no earlier than the buffered data and roll
                            // only while data lies past the frame start.
                            if (FST < BST)
                            {
                                FST = BST;
                            }

                            if (BET > FST)
                            {
                                NewDisplayFrameRoll();
                            }
                            break;
                        case scopeDisplayModes.MultiValuesArray:
                            if (BET >= FST)
                            {
                                NewDisplayFrameRoll();
                            }
                            break;
                        case scopeDisplayModes.Fusion:
                            // Fusion needs the frame start to lie inside the buffered
                            // range.
                            if (BET >= FST && BST <= FST)
                            {
                                NewDisplayFrameRoll();
                            }
                            break;
                        case scopeDisplayModes.SingleValue:
                            if (BET >= FST)
                            {
                                NewDisplayFrameRoll();
                            }
                            break;
                    }

                    if (StartDisplayTriggerMode && StartDisplayTriggerElapsed + UsedDisplayWidth < FET)
                        StartDisplayTriggerMode = false;
                }
            }
            finally { 
                // Outside SingleValue the next frame follows the received one. With a preferred
                // send time, except in MultiValuesArray, it becomes a full-width window ending
                // that far ahead. Example: end 10,000, preferred 1,000, width 4,000 gives
                // 7,000..11,000.
                if (displayMode != scopeDisplayModes.SingleValue)
                {
                    if (Preferred_send_time == 0 || displayMode == scopeDisplayModes.MultiValuesArray)
                    {
                        FST = e.FrameEndTime;
                        FET = FST + data_frame_width;
                    }
                    else
                    {
                        FST = e.FrameEndTime + Preferred_send_time - UsedDisplayWidth;
                        FET = e.FrameEndTime + Preferred_send_time;
                    }
                }
            }
        }

        /// <summary>
        /// Takes answers to OrderData, only outside live. BST..BET becomes the overlap of the
        /// buffers that received data in this event, for example 100..900 and 200..800 give
        /// 200..800.
        /// </summary>
        private void OnOrderedDataEvent(object sender, FrameDataEventArgs e)
        {
            if (e.GroupHandle != baseGroup.Handle)
            {
                return;
            }
            if (live)
            {
                return;
            }
            BET = 0;
            BST = 0;
            foreach (var channelFrame in e.ChannelFrames)
            {
                var db = DisplayBuffers[channelFrame.Channel];
                db.AddDisplayFrame(channelFrame);
                if (BST == 0 || BST < db.BufferStartTime)
                {
                    BST = db.BufferStartTime;
                }
                if (BET == 0 || BET > db.BufferEndTime)
                {
                    BET = db.BufferEndTime;
                }
            }
        }

        /// <summary>
        /// The queue limit is the larger of 5 and FramesPerDisplay. Each enqueue at that limit adds
        /// one to slowDelay; once it passes 6, the queue and the new args are dropped and overload
        /// is flagged. Example: limit 50 with the queue staying full overflows on the seventh such
        /// enqueue. Outside live the counter resets on every call, so no overload occurs.
        /// </summary>
        protected void AddDisplayEvent(DisplayFrameEventArgs displayArgs)
        {
            lock (((System.Collections.ICollection)DisplayQueue).SyncRoot)
            {
                if (DisplayQueue.Count >= Math.Max(5L, FramesPerDisplay))
				{
                    slowDelay++;
				}

                if(!Live)
				{
					//dont wait after every displaystart 
					slowDelay = 0;
				}

				if (slowDelay > 6)
                {
                    DisplayQueue.Clear();
                    isOverload = true;//normal displaygroup slow down
                }
                else
                {
                    isOverload = false;
                    DisplayQueue.Enqueue(displayArgs);
                }
                // Signalled in both cases, so the dispatch thread also wakes to handle the
                // overload.
                displayQueueFilledEvent.Set();
            }
        }

        void Marker_AbsolutePositionChanged(object sender, EventArgs e)
        {
            DisplayGroupMarker marker = sender as DisplayGroupMarker;
            if(marker != null)
            {
				// Skips markers that show the displayed value while live, because
				// NewDisplayFrameRoll refreshes those.
				if (!marker.ShowDisplayedValue || marker.ShowDisplayedValue && !Live)
				{
					this.ThrowMarkerFrameEvent(new List<DisplayGroupMarker> { marker });
				}
            }
        }

        void Marker_RelativeOnExistingDWChanged(object sender, EventArgs e)
        {
            DisplayGroupMarker marker = sender as DisplayGroupMarker;
            if (marker != null)
            {
                // Only the marker's time is recomputed; no marker event follows.
                RefreshRelativMarkerPositions(marker); 
            }
        }
        
        void Marker_ConnectedClientChannelsChanged(object sender, EventArgs e)
        {
            // Reloads the marker's values for its new channel set.
            this.ThrowMarkerFrameEvent(new List<DisplayGroupMarker> { sender as DisplayGroupMarker });
        }
        #endregion

        #region IDisposable

        public bool Disposed { get { return disposed; } }

        private bool disposed = false;

        /// <summary>
        /// Clearing alive before the Set lets the woken dispatch thread see it and leave both
        /// loops; a second call changes nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                alive = false;
                displayQueueFilledEvent.Set();
            }

            disposed = true;
        }

        /// <summary>
        /// The finalizer also stops the dispatch thread.
        /// </summary>
        ~DisplayGroup()
        {
            Dispose(false);
        }

        #endregion

        /// <summary>
        /// GC.SuppressFinalize keeps the finalizer from running after an explicit Dispose.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
