/*
 * Exports scope recordings block by block and hands the samples to the project as export events
 * instead of writing a file. ExportInternal picks a path from the configured mode. In row mode,
 * one channel at a time is read through its own display group. In column mode, all enabled
 * channels are bound at once: scope channels go to an XT group and array channels to a second
 * ARRAY group. The display handlers forward only samples newer than the last exported time, raise
 * the project event and set ReadyEvent to release the waiting export loop. The last-export times,
 * CurrentChannel and the frame counters are the state shared between the export loops and these
 * handlers.
 */
namespace TwinCAT.Measurement.Scope.API.Export
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Threading;

    using TwinCAT.Scope2.Communications;
    using TwinCAT.Scope2.ScopeClient;

    using Channel = TwinCAT.Measurement.Scope.API.Model.Channel;

    /// <summary>
    /// Event exporter.
    /// </summary>
    internal class EventExporter : ScopeExporter
    {
        #region Fields

        /// <summary>
        /// The event export conf
        /// </summary>
        private readonly long BlockWidth;

        /// <summary>
        /// The event export mode
        /// </summary>
        private readonly EventExportMode mode;

        /// <summary>
        /// The second display group.
        /// </summary>
        private DisplayGroup dgArray;

        /// <summary>
        /// The export frame count.
        /// </summary>
        private uint exportFrameCount;

        /// <summary>
        /// The export frame number.
        /// </summary>
        private uint exportFrameNumber;

        /// <summary>
        /// The last export time in the display group1.
        /// </summary>
        private long lastEventExportTime;

        /// <summary>
        /// The last export time from the display group2.
        /// </summary>
        private long lastEventExportTimeArray;

        /// <summary>
        /// Channel for current export iteration.
        /// </summary>
        private Channel CurrentChannel;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="EventExporter"/> class.
        /// </summary>
        /// <param name="ExportKonfig">
        /// The export config.
        /// </param>
        /// <param name="ActiveClient">
        /// The active client.
        /// </param>
        public EventExporter(ExportConfiguration ExportKonfig, TcAdsScopeClient ActiveClient)

            : base(ExportKonfig, ActiveClient)
        {
            // Only configurations whose format properties are EventProperties are accepted; any
            // other type, including null, throws an ArgumentException naming the configuration
            // parameter.
            if (!(ExportKonfig.Format_Properties is EventProperties eventProperties))
            {
                throw new ArgumentException(Properties.Resource.EventExporter_EventExporter_Invalid_ExportKonfiguration, nameof(ExportKonfig));
            }

            // A fixed name stands in as the path because the data leaves through export events
            // rather than a file, and ValidatePath below checks nothing.
            this.FilePath = "ScopeViewControl Export-Event";
            // BlockWidth is in the same time units as the channel sample times; it determines the
            // samples per block and the number of exported frames.
            this.BlockWidth = eventProperties.BlockWidth;
            // The stored mode value is cast directly to EventExportMode; both ExportInternal and
            // DisplayEvent switch on it.
            this.mode = (EventExportMode)eventProperties.Mode;
        }

        #endregion Constructors

        #region Public Methods and Operators

        /// <summary>
        /// The export.
        /// </summary>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        public override bool Export()
        {
            try
            {
                this.InitExport();
                var result = this.StartExport();

                // StartExport gives a nullable result; a missing value counts as failure just like
                // false.
                return result != null && result.Value;
            }
            catch (Exception e)
            {
                // Any exception from preparing or running the export is passed to Errorhandler and
                // reported as a false result instead of propagating.
                this.Errorhandler(e);
                return false;
            }
        }

        #endregion Public Methods and Operators

        #region Properties

        /// <summary>
        /// Returns the current channel if one has been assigned or all channels in the export that are enabled.
        /// </summary>
        private IEnumerable<Channel> ActiveChannels
        {
            get
            {
                // During a row export CurrentChannel holds the channel being read, so a
                // one-element array is returned; otherwise the full Channels collection is
                // returned as it is.
                if (this.CurrentChannel != null)
                {
                    return new[] { this.CurrentChannel };
                }
                return this.Channels;
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Displays the event.
        /// </summary>
        /// <param name="sender">
        /// Event sender
        /// </param>
        /// <param name="e">
        /// Event call parameters
        /// </param>
        protected override void DisplayEvent(object sender, DisplayFrameEventArgs e)
        {
            // Any mode other than rows or columns is ignored, so nothing is forwarded for it.
            switch (this.mode)
            {
                case EventExportMode.Channels_in_Rows:
                    this.DisplayEventRows(sender, e);
                    break;

                case EventExportMode.Channels_in_Columns:
                    this.DisplayEventCollums(sender, e);
                    break;
            }
        }

        /// <summary>
        /// The display event.
        /// </summary>
        /// <param name="sender">
        /// Event sender
        /// </param>
        /// <param name="e">
        /// Event call parameters
        /// </param>
        private void DisplayEventCollums(object sender, DisplayFrameEventArgs e)
        {
            try
            {
                // Refresh-only notifications carry no new samples and are skipped, but the finally
                // block still sets ReadyEvent.
                if (!e.RefreshTimeOnly)
                {
                    var displayData = new List<ExportEventArgs.ChannelFrame>();
                    // Newest times are gathered in locals and written back only after all frames;
                    // the FindIndex filters read the fields, so every frame of this event is
                    // compared against the same threshold from before it.
                    var max_time = this.lastEventExportTime;
                    var max_time_array = this.lastEventExportTimeArray;
                    for (int i = 0; i < e.ChannelFrames.Count; i++)
                    {
                        // The ARRAY group and the XT group keep separate thresholds. FindIndex
                        // returns the first sample strictly newer than the last exported time,
                        // e.g. last time 100 and Times [90, 100, 110, 120] give index 2, so 110
                        // and 120 are forwarded; -1 means nothing new.
                        int startIndex = ((DisplayGroup)sender).DisplayMode == scopeDisplayModes.ARRAY ? e.ChannelFrames[i].Times.FindIndex(t => t > this.lastEventExportTimeArray) : e.ChannelFrames[i].Times.FindIndex(t => t > this.lastEventExportTime);

                        // A frame with no newer samples is skipped completely, and its times do
                        // not move the thresholds.
                        if (startIndex >= 0)
                        {
                            int cnt = e.ChannelFrames[i].Times.Count - startIndex;
                            if (cnt > 0)
                            {
                                // The frame is attached to every export channel whose client
                                // channels include the frame's first channel, so one frame can
                                // appear under several export channels; values are cut to the same
                                // range as the times.
                                foreach (Channel channel in this.Channels.Where(y => FindClientChannels(y).Any(x => x == e.ChannelFrames[i].FirstChannel())))
                                {
                                    displayData.Add(new ExportEventArgs.ChannelFrame(channel, e.ChannelFrames[i].Times.GetRange(startIndex, cnt), ((List<object>)e.ChannelFrames[i].FirstFrame().Values).GetRange(startIndex, cnt)));
                                }
                            }

                            // The newest time is read from the frame itself, so it does not depend
                            // on how many entries were added to displayData.
                            var timeMax = e.ChannelFrames[i].Times[e.ChannelFrames[i].Times.Count - 1];
                            // In the example above the last time 120 becomes the new threshold, so
                            // the next event forwards only samples after 120.
                            if (((DisplayGroup)sender).DisplayMode == scopeDisplayModes.ARRAY)
                            {
                                if (timeMax > max_time_array)
                                {
                                    max_time_array = timeMax;
                                }
                            }
                            else if (timeMax > max_time)
                            {
                                max_time = timeMax;
                            }
                        }
                    }

                    // Writing the thresholds back here makes the next display event skip
                    // everything already forwarded.
                    this.lastEventExportTime = max_time;
                    this.lastEventExportTimeArray = max_time_array;
                    // The frame counters placed in the event are maintained by the export loop;
                    // this handler does not change them.
                    var newData = new ExportEventArgs(e.StartRecordTime, e.EndTime, e.DisplayStartTime, this.mode, this.exportFrameCount, this.exportFrameNumber, displayData.ToArray());
                    // An event is raised only when at least one frame was collected, so display
                    // events with nothing new stay silent.
                    if (newData.ChannelFrames.Length > 0 && newData.ChannelFrames[0] != null)
                    {
                        this.Project.RaiseExportEvent(newData);
                        // A handler can stop the export by setting Cancel on the event data, which
                        // marks the exporter as canceled.
                        if (newData.Cancel)
                        {
                            this.Canceled = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception while forwarding cancels the export and is reported wrapped with
                // the resource error message.
                this.Canceled = true;
                this.Errorhandler(new Exception(Properties.Resource.EventExporter_DisplayEventCollums_Error_on_exporting_data_event_handler, ex));
            }
            finally
            {
                // ReadyEvent is set on every path, including errors and refresh-only calls, so the
                // export loop waiting on it is always released.
                this.ReadyEvent.Set();
            }
        }

        /// <summary>
        /// Row-mode counterpart of DisplayEventCollums: frames are filtered against the same
        /// thresholds, but each is tagged with CurrentChannel, because only that channel's client
        /// channels are bound during a row export.
        /// </summary>
        private void DisplayEventRows(object sender, DisplayFrameEventArgs e)
        {
            try
            {
                if (!e.RefreshTimeOnly)
                {
                    var displayData = new List<ExportEventArgs.ChannelFrame>();
                    var max_time = this.lastEventExportTime;
                    var max_time_array = this.lastEventExportTimeArray;
                    for (int i = 0; i < e.ChannelFrames.Count; i++)
                    {
                        int startIndex = ((DisplayGroup)sender).DisplayMode == scopeDisplayModes.ARRAY ? e.ChannelFrames[i].Times.FindIndex(t => t > this.lastEventExportTimeArray) : e.ChannelFrames[i].Times.FindIndex(t => t > this.lastEventExportTime);

                        if (startIndex >= 0)
                        {
                            int cnt = e.ChannelFrames[i].Times.Count - startIndex;
                            if (cnt > 0)
                            {
                                // More than one single frame in a channel frame marks an XY
                                // channel; its Y and X values are looked up separately and passed
                                // in that order next to the shared times.
                                if (e.ChannelFrames[i].SingleFrames.Count > 1)
                                {
                                    // X Y Mode
                                    displayData.Add(new ExportEventArgs.XYChannelFrame(this.CurrentChannel, e.ChannelFrames[i].Times.GetRange(startIndex, cnt), GetChannelValues(e.ChannelFrames[i], DataUsage.Y, startIndex, cnt), GetChannelValues(e.ChannelFrames[i], DataUsage.X, startIndex, cnt)));
                                }
                                else
                                {
                                    // Normal Frame
                                    displayData.Add(new ExportEventArgs.ChannelFrame(this.CurrentChannel, e.ChannelFrames[i].Times.GetRange(startIndex, cnt), ((List<object>)e.ChannelFrames[i].FirstFrame().Values).GetRange(startIndex, cnt)));
                                }
                            }

                            // As in column mode, the newest time is read from the frame itself.
                            var timeMax = e.ChannelFrames[i].Times[e.ChannelFrames[i].Times.Count - 1];
                            if (((DisplayGroup)sender).DisplayMode == scopeDisplayModes.ARRAY)
                            {
                                if (timeMax > max_time_array)
                                {
                                    max_time_array = timeMax;
                                }
                            }
                            else if (timeMax > max_time)
                            {
                                max_time = timeMax;
                            }
                        }
                    }

                    this.lastEventExportTime = max_time;
                    this.lastEventExportTimeArray = max_time_array;
                    var newData = new ExportEventArgs(e.StartRecordTime, e.EndTime, e.DisplayStartTime, this.mode, this.exportFrameCount, this.exportFrameNumber, displayData.ToArray());
                    if (newData.ChannelFrames.Length > 0 && newData.ChannelFrames[0] != null)
                    {
                        this.Project.RaiseExportEvent(newData);
                        if (newData.Cancel)
                        {
                            this.Canceled = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.Canceled = true;
                this.Errorhandler(new Exception(Properties.Resource.EventExporter_DisplayEventCollums_Error_on_exporting_data_event_handler, ex));
            }
            finally
            {
                // As in column mode, the waiting row export is released on every path.
                this.ReadyEvent.Set();
            }
        }

        /// <summary>
        /// Looks up the CurrentChannel client channel with the requested usage and returns its
        /// values cut to cnt entries from stidx; null is returned when no such client channel
        /// exists or the frame holds no data for it.
        /// </summary>
        private List<object> GetChannelValues(DisplayFrameEventArgs.ChannelFrame channelFrame, DataUsage dataUsage, int stidx, int cnt)
        {
            List<object> result = null;

            ClientChannel requestedChannel = this.FindClientChannel(this.CurrentChannel, dataUsage);
            if (requestedChannel != null && channelFrame.SingleFrames.TryGetValue(requestedChannel, out SingleChannelFrame cf))
            {
                result = ((List<object>)cf.Values).GetRange(stidx, cnt);
            }

            return result;
        }

        /// <summary>
        /// Starts reading one row-mode channel and reports whether ordering succeeded. Array
        /// channels go straight to OrderArraySamples; other channels first set SamplesPerBlock to
        /// two more than the samples fitting in one block, e.g. BlockWidth 10000 and sample time
        /// 1000 give 2 + 10 = 12.
        /// </summary>
        private bool BuildExportEventRowChannel(Channel channel)
        {
            uint sampleTime = this.GetSampleTimeFromChannel(channel);
            if (channel.IsArrayChannel())
            {
                return this.OrderArraySamples(sampleTime);
            }

            this.SamplesPerBlock = 2 + (int)(this.BlockWidth / sampleTime);
            return this.OrderSamples(this.GetSampleTimeFromChannel(channel));
        }

        /// <summary>
        /// Exports the channels in rows.
        /// </summary>
        /// <param name="worker">
        /// The background worker.
        /// </param>
        /// <param name="e">
        /// The <see cref="DoWorkEventArgs"/> instance containing the event data.
        /// </param>
        /// <returns>
        /// Success True on finish
        /// </returns>
        protected override bool ExportInternal(BackgroundWorker worker, DoWorkEventArgs e)
        {
            // Any other mode yields false, and exceptions from either export are reported and
            // turned into false.
            try
            {
                switch (this.mode)
                {
                    case EventExportMode.Channels_in_Rows:
                        return this.ExportChannelsInRows();
                    case EventExportMode.Channels_in_Columns:
                        return this.ExportChannelsInColumns(worker);
                    default:
                        return false;
                }
            }
            catch (Exception ex)
            {
                this.Errorhandler(ex);
                return false;
            }
        }

        /// <summary>
        /// Exports the channels in row mode.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if successfull, false otherwhise.
        /// </returns>
        private bool ExportChannelsInRows()
        {
            try
            {
                // Frames per channel count the started blocks, e.g. a span of 25000 with
                // BlockWidth 10000 gives 1 + 2 = 3; the total multiplies this by all channels,
                // disabled ones included.
                var timeMax = 1 + ((this.EndTime - this.StartTime) / this.BlockWidth);
                this.exportFrameCount = (uint)(timeMax * this.Channels.Count);
                this.exportFrameNumber = 0;

                foreach (var channel in this.Channels)
                {
                    // CurrentChannel is set before the Enabled check, so the display handlers tag
                    // data with the channel of this iteration.
                    this.CurrentChannel = channel;
                    if (!channel.Enabled)
                    {
                        continue;
                    }

                    long sampleTime = this.GetSampleTimeFromChannel(channel);
                    // Starting one sample time below zero lets every sample at time zero or later
                    // pass the strictly-newer filter; both thresholds are reset so each channel
                    // starts fresh.
                    this.lastEventExportTime = -sampleTime;
                    this.lastEventExportTimeArray = -sampleTime;
                    var clientChannels = this.GetClientChannels(channel);
                    // A new display group is set up per channel, with its display mode derived
                    // from the channel and its client channels, and all client channels are bound
                    // to it.
                    this.SetDisplayGroup(this.GetDisplayMode(channel, clientChannels));
                    this.dg.BindChannel(clientChannels, -1);
                    if (!this.BuildExportEventRowChannel(channel))
                    {
                        // A failed channel stops the whole row export; the finally block still
                        // removes the group.
                        return false;
                    }

                    // The group is removed after each channel, so the next iteration binds to a
                    // new one.
                    this.RemoveGroup();
                }

                return true;
            }
            finally
            {
                // Removes the group again in case a channel failed or threw before its own
                // removal.
                this.RemoveGroup();
            }
        }

        /// <summary>
        /// Column-mode export: all enabled channels are read together block by block, scope
        /// channels through the XT group and array channels through a separate ARRAY group whose
        /// samples are fetched one at a time.
        /// </summary>
        private bool ExportChannelsInColumns(BackgroundWorker worker)
        {
            try
            {
                // The ARRAY group reports into the same DisplayEvent handler; the sender's display
                // mode later tells the handlers which threshold to use.
                this.dgArray = this.ActiveClient.CreateGroup(scopeDisplayModes.ARRAY);
                this.dgArray.DisplayEvent += new EventHandler<DisplayFrameEventArgs>(this.DisplayEvent);
                // uint.MaxValue marks that no channel of that kind exists; otherwise these end as
                // the smallest sample time per kind, so the fastest channel sets the block
                // resolution.
                uint scopeSampleTime = uint.MaxValue;
                uint arraySampleTime = uint.MaxValue;
                this.SetDisplayGroup(scopeDisplayModes.XT);
                foreach (var channel in this.Channels)
                {
                    if (!channel.Enabled)
                    {
                        continue;
                    }

                    var sampleTime = this.GetSampleTimeFromChannel(channel);
                    var clientChannels = this.GetClientChannels(channel);

                    if (channel.IsArrayChannel())
                    {
                        if (sampleTime < arraySampleTime)
                        {
                            arraySampleTime = sampleTime;
                        }

                        this.dgArray.BindChannel(clientChannels, -1);
                    }
                    else
                    {
                        if (sampleTime < scopeSampleTime)
                        {
                            scopeSampleTime = sampleTime;
                        }

                        foreach (var clientChannel in clientChannels)
                        {
                            this.BindChannel(clientChannel);
                        }
                    }
                }

                // With no scope channels the divisor stays uint.MaxValue, so SamplesPerBlock is
                // normally just 2.
                this.SamplesPerBlock = 2 + (int)(this.BlockWidth / scopeSampleTime);
                var frameCount = 1 + ((this.EndTime - this.StartTime) / this.BlockWidth);
                this.exportFrameCount = (uint)frameCount;
                this.exportFrameNumber = 0;
                // Starting one sample before StartTime lets a sample exactly at StartTime pass the
                // strictly-newer filter.
                this.lastEventExportTime = this.StartTime - scopeSampleTime;
                this.lastEventExportTimeArray = this.StartTime - arraySampleTime;

                const float oneRow = 100f;
                // Each block adds an equal share of 100 to the progress, e.g. 4 blocks add 25
                // each.
                float factor = oneRow / frameCount;

                if (this.dg.ConnectedChannels > 0)
                {
                    // The display width spans SamplesPerBlock scope samples and is set only when
                    // scope channels are bound.
                    this.dg.SetDisplayWidth(this.SamplesPerBlock * scopeSampleTime, (uint)this.SamplesPerBlock);
                }

                for (var i = 0; i < frameCount; i++)
                {
                    // Cancellation is checked once per block, so a block that has started finishes
                    // before the export stops.
                    if (this.Cancel())
                    {
                        return false;
                    }

                    // find last row for normal data
                    long thisTime = this.StartTime + (i * this.BlockWidth);
                    // The last block is the one with less than one scope sample (or array sample,
                    // when there are no scope channels) left before EndTime. There the array group
                    // is read once at the end time, and the loop stops.
                    if ((this.EndTime - thisTime) / (scopeSampleTime < uint.MaxValue ? scopeSampleTime : arraySampleTime) < 1)
                    {
                        if (this.dgArray.ConnectedChannels > 0 && arraySampleTime < uint.MaxValue)
                        {
                            this.dgArray.SetArrayDisplayWidth(arraySampleTime, 1);
                            this.dgArray.Goto(this.EndTime, false);
                            // ReadyEvent is reset before each request so a signal left over from
                            // an earlier read is not taken as the answer; WaitAny returns on
                            // ReadyEvent from the display handler or on FailedEvent.
                            this.ReadyEvent.Reset();
                            this.dgArray.GetDisplay();
                            WaitHandle.WaitAny(new WaitHandle[] { this.ReadyEvent, this.FailedEvent });
                        }

                        // The last block skips OrderBlock, the frame counter and the progress
                        // update.
                        break;
                    }
                    else
                    {
                        if (this.dgArray.ConnectedChannels > 0 && arraySampleTime < uint.MaxValue)
                        {
                            // One array read is made per array sample in the block, e.g.
                            // BlockWidth 10000 and array sample time 2500 give 4 reads at offsets
                            // 0, 2500, 5000 and 7500.
                            var totalEntries = (uint)this.BlockWidth / arraySampleTime;
                            for (var k = 0; k < totalEntries; k++)
                            {
                                // Each read narrows the ARRAY group to a single sample at that
                                // position and waits for its display event before moving on, so
                                // array reads run strictly one after another.
                                this.dgArray.SetArrayDisplayWidth(arraySampleTime, 1);
                                this.dgArray.Goto(this.StartTime + (i * this.BlockWidth) + (k * arraySampleTime), false);
                                this.ReadyEvent.Reset();
                                this.dgArray.GetDisplay();
                                WaitHandle.WaitAny(new WaitHandle[] { this.ReadyEvent, this.FailedEvent });
                            }
                        }
                    }

                    if (this.dg.ConnectedChannels > 0)
                    {
                        // OrderBlock reads block i of the scope channels at the shortest scope
                        // sample time.
                        this.OrderBlock(i, scopeSampleTime);
                    }

                    // The counter advances after the block is read, so events raised while block i
                    // is read carry frame number i.
                    this.exportFrameNumber++;
                    this.AddProgress(factor);
                }

                return true;
            }
            finally
            {
                // Both groups are removed on every exit, including cancel and errors; dgArray is
                // disposed and cleared so a later run creates a new one.
                this.RemoveGroup();
                if (this.dgArray != null)
                {
                    this.ActiveClient.RemoveGroup(this.dgArray.ClientHandle);
                    this.dgArray.Dispose();
                    this.dgArray = null;
                }
            }
        }

        /// <summary>
        /// No file is written, so there is no path to check.
        /// </summary>
        protected override void ValidatePath()
        {
            // nothing to check for this Exporter
        }

        #endregion Methods
    }
}
