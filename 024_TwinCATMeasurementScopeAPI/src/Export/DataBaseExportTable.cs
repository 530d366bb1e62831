/*
 * Collects display frames from several display groups, cuts them into time-ordered blocks and
 * passes each block to the derived class's Write(block) on a background thread. AddData buffers
 * each frame in its group's buffer. Once every group has reached the current block end, it builds
 * rows for the common time range, trims the buffers and queues the block. The queue is shared with
 * the writer thread under WriteEventMutex, and WriteEvent wakes that thread. Stop or Dispose ends
 * the writer thread.
 */
namespace TwinCAT.Measurement.Scope.API.Export
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;

    using TwinCAT.Scope2.ScopeClient;
    using TwinCAT.Scope2.Communications;

	internal abstract class DataBaseExportTable : IDisposable
	{
        protected List<ClientChannel> Channels;
        /// <summary>
        /// Parallel to Channels: entry i is the index used whenever values of Channels[i] are read.
        /// </summary>
        private readonly List<int> Indicees;

        /// <summary>
        /// One buffer per display group; a block can only be cut up to the earliest end time among
        /// them.
        /// </summary>
        private readonly Dictionary<DisplayGroup, DataBaseExportBuffer> Buffer;

        protected long BlockTime;
		/// <summary>
		/// First time of the next block; it moves to cut + 1 after each block.
		/// </summary>
		private long StartBlockTime;
		/// <summary>
		/// A block is cut once the minimum buffered end time reaches this value.
		/// </summary>
		private long EndBlockTime;
		/// <summary>
		/// Minimum end time over all group buffers, recomputed after every frame.
		/// </summary>
		private long EndTime;
        private readonly long EndExportTime;

        /// <summary>
        /// Guards BlockBuffer between the AddData caller that fills it and the writer thread that
        /// empties it.
        /// </summary>
        private readonly Mutex WriteEventMutex;
        private readonly Queue<DataBaseExportBlock> BlockBuffer;

        /// <summary>
        /// Serialises AddData so buffers and block times are changed by one caller at a time.
        /// </summary>
        private readonly Mutex AddDataMutex;

        private readonly AutoResetEvent WriteEvent;
        private readonly ManualResetEvent StopEvent;

        private readonly Thread WriteThread;

        /// <summary>
        /// The setter only ever clears the flag, so once Stop has run the writer loop cannot be
        /// revived.
        /// </summary>
        private bool _IsAlive;
        internal bool IsAlive
        {
            get
            {
                return this._IsAlive;
            }
            private set
            {
                if (!value)
                {
                    this._IsAlive = value;
                }
            }
        }

        /// <summary>
        /// Set by the writer thread when it leaves its loop, whether through Stop or an exception.
        /// </summary>
        private bool _Completed;
        internal bool Completed
        {
            get
            {
                return this._Completed;
            }
            private set
            {
                if (value != this._Completed)
                {
                    this._Completed = value;
                }
            }
        }

        /// <summary>
        /// True until the first block has fixed the time correction and nearestBuffer.
        /// </summary>
        private bool First = true;

        /// <summary>
        /// Channel buffer whose time stamps become the rows of every block.
        /// </summary>
        private DataBaseExportChannelBuffer nearestBuffer;

        public DataBaseExportTable(long StartTime,
                                      long EndTime,
                                      List<Tuple<DisplayGroup, AutoResetEvent, int>> DisplayGroups,
                                      List<ClientChannel> Channels,
                                      List<int> Indicees)
        {
            this.Indicees = Indicees;

            this.StartBlockTime = StartTime;
            this.EndExportTime = EndTime;
            this._IsAlive = true;
            this.BlockBuffer = new Queue<DataBaseExportBlock>();
            this.WriteEventMutex = new Mutex();

            this.AddDataMutex = new Mutex();

            this.WriteEvent = new AutoResetEvent(false);
            this.StopEvent = new ManualResetEvent(false);

            this.Buffer = new Dictionary<DisplayGroup, DataBaseExportBuffer>();
            foreach (var dg in DisplayGroups)
            {
                // Channels bound to this group, each taken once.
                var ch = Channels.Where(x => dg.Item1.IsBind(x)).Distinct().ToList();
                // IndexOf finds the first occurrence, so a channel listed twice is flagged by its
                // first index.
                var idx = ch.Select(x => Indicees[Channels.IndexOf(x)] >= 0).ToList();
                this.Buffer.Add(dg.Item1, new DataBaseExportBuffer(ch, idx, StartTime, dg.Item2));
            }
            this.Channels = Channels;

            // A background thread, so a writer that is still running does not keep the process
            // alive.
            this.WriteThread = new Thread(this.Write) { IsBackground = true };
            this.WriteThread.Start();
        }

        protected void ErrorHandler(Exception ex)
        {
            Logging.LoggingManager.LogLine(new ScopeLog(ex.Message, Logging.Severity.Error, null, "Scope View", null, this, null));
        }

        abstract protected void Write(DataBaseExportBlock Block);

        private void Write(object none)
        {
            try
            {
                var events = new WaitHandle[] { this.WriteEvent, this.StopEvent };
                while (this.IsAlive)
                {
                    // WaitAny returns 0 or 1 for a signalled handle and WaitHandle.WaitTimeout on
                    // the one-second timeout, so only a signal drains the queue; a timeout just
                    // rechecks IsAlive.
                    if (WaitHandle.WaitAny(events, 1000) < 2)
                    {
                        while (this.BlockBuffer.Count > 0)
                        {
                            this.WriteEventMutex.WaitOne();
                            // After Stop, blocks still queued are dropped rather than written.
                            if (!this.IsAlive)
                            {
                                this.WriteEventMutex.ReleaseMutex();
                                return;
                            }
                            bool owned = true;
                            try
                            {
                                if (BlockBuffer.Count > 0)
                                {
                                    var block = this.BlockBuffer.Dequeue();
                                    // The mutex is released before writing, so AddData can keep
                                    // queueing blocks while a slow write runs.
                                    this.WriteEventMutex.ReleaseMutex();
                                    owned = false;
                                    this.Write(block);
                                }
                            }
                            catch (Exception ex)
                            {
                                // owned shows whether the failure came before the release, so the
                                // mutex is released exactly once.
                                if (owned)
                                {
                                    this.WriteEventMutex.ReleaseMutex();
                                }
                                this.ErrorHandler(ex);
                            }
                        }
                    }
                }
            }
            finally
            {
                this.Completed = true;
            }
        }

        /// <summary>
        /// Returns false with i = 0 if the mutex is not obtained within 500 ms; otherwise i is the
        /// number of queued blocks.
        /// </summary>
        internal bool GetWriteBufferCount(out int i)
        {
            bool acquired = false;
            try
            {
                i = 0;
                acquired = this.WriteEventMutex.WaitOne(500);
                if (acquired)
                {
                    i = BlockBuffer.Count;
                    return true;
                }
                return false;
            }
            finally
            {
                if (acquired)
                {
                    this.WriteEventMutex.ReleaseMutex();
                }
            }
        }

        internal void AddData(DisplayGroup dg, DisplayFrameEventArgs Frame)
        {
            try
            {
                this.AddDataMutex.WaitOne();
                if (Frame.RefreshTimeOnly)
                {
                    return;
                }
                // An XT frame whose first channel has no time stamps cannot be placed in time, so
                // the export is rejected.
                if (dg.DisplayMode == scopeDisplayModes.XT &&
                    Frame.ChannelFrames[0].Times.Count == 0)
                {
                    throw new InvalidOperationException(Properties.Resource.Export_Error_ScopeServerVersion);
                }
                this.Buffer[dg].AddFrames(Frame);
                // The minimum is used so that a block never extends past data that some group has
                // not yet delivered.
                this.EndTime = this.Buffer.Select(x => x.Value).Select(x => x.EndTime).Min();
                // Example: start 0, BlockTime 100, export end 250; EndTime 130 gives block 0..130
                // and the next end 230; EndTime 260 then gives block 131..250. After that, start
                // 251 exceeds 250 and no further blocks are made. A block can exceed BlockTime.
                if (this.EndTime >= this.EndBlockTime && this.StartBlockTime <= this.EndExportTime)
                {
                    var cut = Math.Min(this.EndTime, this.EndExportTime);
                    this.CreateBlock(this.StartBlockTime, cut);
                    this.StartBlockTime = cut + 1;
                    foreach (var b in this.Buffer.Select(x => x.Value))
                    {
                        // Data up to the cut is already in the block, so the buffers discard it.
                        b.Trim(cut);
                    }
                    this.EndBlockTime = cut + this.BlockTime;
                    if (this.EndBlockTime > this.EndExportTime)
                    {
                        this.EndBlockTime = this.EndExportTime;
                    }
                }
            }
            finally
            {
                this.AddDataMutex.ReleaseMutex();
                // Runs even on early return or exception, so anything waiting on this group's
                // ready event is released.
                this.Buffer[dg].ReadyEvent.Set();
            }
        }

        private void CreateBlock(long StartTime, long EndTime)
        {
            
            // On the first block, each channel's correction is measured against the start time.
            // The channel with the smallest absolute correction (ties go to the later one, and
            // zero stops the search) becomes nearestBuffer. Its correction is then applied to
            // every channel.
            if (First)
            {
                long diff = long.MaxValue;
                foreach (var channel in this.Buffer.Select(x => x.Value).SelectMany(x => x.ChannelBuffer.Select(y => y.Value)))
                {
                    channel.SetTimeCorrection(StartTime);
                    if (Math.Abs(diff) >= Math.Abs(channel.TimeCorrection))
                    {
                        this.nearestBuffer = channel;
                        diff = channel.TimeCorrection;
                        if (diff == 0)
                        {
                            break;
                        }
                    }
                }
                foreach (var channel in this.Buffer.Select(x => x.Value).SelectMany(x => x.ChannelBuffer.Select(y => y.Value)))
                {
                    channel.SetTimeCorrection(StartTime, diff);
                }
                this.First = false;
            }

            var Values = new Dictionary<Pair, IEnumerator<object>>();
            // Only the nearest buffer's time stamps define rows; the other channels are stepped
            // once per row.
            var Times = this.nearestBuffer.GetTimes(StartTime, EndTime);

            for (int i = 0; i < this.Channels.Count; i++)
            {
                if (this.Channels[i] != null)
                {
                    var p = new Pair() { channel = this.Channels[i], Index = Indicees[i] };
                    // A channel and index pair gets one enumerator, taken from the first group
                    // buffer holding that channel.
                    if (!Values.ContainsKey(p))
                    {
                        foreach (var buffer in this.Buffer.Select(x => x.Value))
                        {
                            if (buffer.Contains(this.Channels[i]))
                            {
                                var x = buffer.GetValues(this.Channels[i], StartTime, EndTime, Indicees[i]);
                                Values.Add(p, x.GetEnumerator());
                                break;
                            }
                        }
                    }
                }
            }
            var Block = new DataBaseExportBlock();
            var ChCnt = this.Channels.Count;
            foreach (long time in Times)
            {
                foreach (IEnumerator<object> e in Values.Values)
                {
                    // Each enumerator advances once per row; if one runs out, a warning names the
                    // time and the row is still built.
                    if (!e.MoveNext())
                    {
                        Logging.LoggingManager.LogLine(new ScopeLog(string.Format(Properties.Resource.DataBaseExportTable_CreateBlock_Value_for_Time__0__not_included_in_Buffer, time), Logging.Severity.Warning, null, "Scope View", null, this, null));
                    }
                }
                object[] data = new object[ChCnt];

                for (int i = 0; i < ChCnt; i++)
                {
                    // A null entry in Channels marks a time column, which receives the row's time
                    // stamp.
                    if (this.Channels[i] == null)
                    {
                        data[i] = time;
                    }
                    else
                    {
                        // Values is looked up with a new Pair, so Pair keys must compare equal by
                        // channel and Index.
                        data[i] = Values[new Pair() { channel = this.Channels[i], Index = Indicees[i] }].Current;
                    }
                }
                Block.AddRow(data);
            }

            try
            {
                this.WriteEventMutex.WaitOne();
                this.BlockBuffer.Enqueue(Block);
                // The event is set while the mutex is held, so the writer sees the block once it
                // gets the mutex.
                this.WriteEvent.Set();
            }
            finally
            {
                this.WriteEventMutex.ReleaseMutex();
            }
        }

        protected internal virtual void StartExport()
        {
            // EndBlockTime stays 0 until this runs, so BlockTime must be set first and this must
            // run before frames are added. An export shorter than a block ends with its first.
            this.EndBlockTime = Math.Min(StartBlockTime + BlockTime, EndExportTime);
        }

		internal void Stop()
		{
			// IsAlive is cleared before StopEvent is signalled, so the woken writer already sees
			// that it must stop.
			this.IsAlive = false;
			this.StopEvent.Set();
		}

        #region IDisposable Member

        protected bool disposed = false;

        /// <summary>
        /// Both the Dispose and finalizer paths only stop the writer thread; the disposed flag
        /// makes repeat calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (this.disposed)
            {
                return;
            }
            this.Stop();
            this.disposed = true;
        }

        public void Dispose()
        {
			Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        ~DataBaseExportTable()
        {
            Dispose(false);
        }
        #endregion
    }
}
