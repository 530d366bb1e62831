using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TwinCAT.Scope2.Communications;

namespace TwinCAT.Scope2.ScopeClient
{
    public class EventExporter : ScopeExporter
    {
        public EventExporter(ExportKonfiguration ExportKonfig, TcAdsScopeClient ActiveClient)
            : base(ExportKonfig, ActiveClient)
        {
            EventProperties eventProperties;

            //gets the export properties from exportkonfiguration transfer parameter
            if (ExportKonfig.Format_Properties is EventProperties)
                eventProperties = (EventProperties)ExportKonfig.Format_Properties;
            else
                throw new ArgumentException("Invalid ExportKonfiguration", "ExportKonfig");
            //set default-exportfilepath
            filePath = "ScopeViewControl Export-Event";
            // BlockWidth is used as a divisor for the block count, so it must not be zero.
            BlockWidth = eventProperties.BlockWidth;
            this.eventdelegate = eventProperties.ExportEvent;
            this.mode = eventProperties.Mode;
        }

        /// <summary>
        /// Export Data to the export event delegate
        /// </summary>
        public override bool Export()
        {
            try
            {
                // Without a receiver nothing is exported, and this counts as failure.
                if (eventdelegate == null)
                    return false;
                // Only a dialog result of OK counts as success; cancel or error results return
                // false.
                if (this.StartExport() == DialogResult.OK)
                    return true;
                else
                    return false;
            }
            catch (Exception e)
            {
                Errorhandler(e);
                return false;
            }
        }

        /// <summary>
        /// Event handler for displayed data on a displaygroup
        /// </summary>
        protected override void DisplayEvent(object sender, DisplayFrameEventArgs e)
        {
            try
            {
                if(eventdelegate == null)
                    return;
                // Refresh-only events carry no new samples and must not advance the export
                // timestamps.
                if (e.RefreshTimeOnly == false)
                {
                    List<CommunicationsExportEventArgs.ChannelFrame> exportFrames = new List<CommunicationsExportEventArgs.ChannelFrame>();

                    // Work on local copies so every channel in this frame is filtered against the
                    // same threshold; the fields are only advanced after all channels are scanned.
                    long lastExportTime = lastEventExportTime;
                    long lastExportTimeArray = lastEventExportTimeArray;

                    //converts DisplayFrameEventArgs to CommunicationsExportEventArgs:
                    //checks exportet shownchannels down to the last event-timestamp
                    for (int i = 0; i < e.ChannelFrames.Count; i++)
                    {
                        //get index in last exported channelframe on which is current samplingtime in export
                        int index;
                        // Array groups and normal groups keep separate high-water marks, so
                        // replaying array data never skips normal samples that share a timestamp
                        // range, and the reverse.
                        if (((DisplayGroup)sender).DisplayMode == scopeDisplayModes.ARRAY)
                            index = e.ChannelFrames[i].Times.FindIndex(delegate (long t) { return t > lastEventExportTimeArray; });
                        else
                            index = e.ChannelFrames[i].Times.FindIndex(delegate (long t) { return t > lastEventExportTime; });
                        // FindIndex returns -1 when no sample is newer than the last export, so an
                        // already exported frame adds nothing and leaves the timestamps unchanged.
                        if (index >= 0)
                        {
                            int sampleCount = e.ChannelFrames[i].Times.Count - index;
                            if (sampleCount > 0)
                            {
                                if (e.ChannelFrames[i].xChannel != null)
                                    exportFrames.Add(new CommunicationsExportEventArgs.XYChannelFrame((IScopeXYChannel)e.ChannelFrames[i].xChannel.Tag, e.ChannelFrames[i].Times.GetRange(index, sampleCount), e.ChannelFrames[i].Values.GetRange(index, sampleCount), e.ChannelFrames[i].xValues.GetRange(index, sampleCount)));
                                else
                                    exportFrames.Add(new CommunicationsExportEventArgs.ChannelFrame((IScopeChannel)e.ChannelFrames[i].Channel.Tag, e.ChannelFrames[i].Times.GetRange(index, sampleCount), e.ChannelFrames[i].Values.GetRange(index, sampleCount)));
                            }
                            //updating lasttimestamps of last exported channelframe
                            CommunicationsExportEventArgs.ChannelFrame lastFrame = exportFrames[exportFrames.Count - 1];
                            // Reads the newest timestamp of the last frame in the list; when
                            // sampleCount is zero that frame belongs to an earlier channel, and
                            // with an empty list this throws and the catch cancels the export.
                            long lastSamplingTime = lastFrame.Times[(lastFrame.Times.Count - 1)];
                            if (((DisplayGroup)sender).DisplayMode == scopeDisplayModes.ARRAY)
                            {
                                if (lastSamplingTime > lastExportTimeArray)
                                    lastExportTimeArray = lastSamplingTime;
                            }
                            else
                            {
                                if (lastSamplingTime > lastExportTime)
                                    lastExportTime = lastSamplingTime;
                            }
                        }
                    }
                    //remember last exporttimestamps
                    lastEventExportTime = lastExportTime;
                    lastEventExportTimeArray = lastExportTimeArray;

                    //exports displaygroup data
                    CommunicationsExportEventArgs args = new CommunicationsExportEventArgs(e.StartRecordTime, e.EndTime, e.DisplayStartTime, this.mode, exportFrameCount, exportFrameNumber, exportFrames.ToArray());
                    // The callback is only invoked when at least one channel produced new samples;
                    // empty frames are not reported.
                    if (args.ChannelFrames.Length > 0)
                        if (args.ChannelFrames[0] != null)
                        {
                            // The callback runs synchronously; setting Cancel on the args is how
                            // the receiver stops further blocks.
                            eventdelegate(args);
                            //Cancle the export by request of eventdelegate
                            if (args.Cancel)
                                Canceled = true;
                        }
                }
            }
            catch (Exception err)
            {
                // Any failure in the callback conversion stops the whole export rather than
                // continuing with a partial frame.
                Canceled = true;
                Errorhandler(new Exception("Error on exporting data event-handler", err));
            }
            finally
            {
                // Always release the waiting export loop, even on error or when the frame was
                // skipped, otherwise WaitOne blocks until exportTimeout.
                ReadyEvent.Set();
            }
        }

        /// <summary>
        /// shifts data to export as needed
        /// </summary>
        /// <param name="worker">background worker which called ExportData to export background data</param>
        /// <param name="e">DoWorkEventArgs to check worker.CancelationPending and eventarguments of worker</param>
        /// <returns>true if success else false</returns>
        protected override bool ExportInternal(System.ComponentModel.BackgroundWorker worker, System.ComponentModel.DoWorkEventArgs e)
        {
            try
            {
                // Any mode other than the two handled ones exports nothing and returns false.
                switch (mode)
                {
                    case ExportEventMode.RowPerSample:
                        return this.ExportChannelsInRows();
                    case ExportEventMode.ColumnPerSample:
                        return this.ExportChannelsInColumns(worker);
                    default:
                        return false;
                }
            }
            catch (Exception err)
            {
                Errorhandler(err);
                return false;
            }
        }

        /// <summary>
        /// Exports the Data for each channel in a single frame
        /// </summary>
        private bool ExportChannelsInRows()
        {
            try
            {
                // Number of blocks including the last partial one: StartTime 0, EndTime 250,
                // BlockWidth 100 gives 1 + 2 = 3.
                long bezugsdauer = 1 + (EndTime - StartTime) / BlockWidth;

                // Each channel is replayed separately, so the total frame count is blocks times
                // channels, e.g. 3 blocks and 4 channels give 12.
                exportFrameCount = (uint)(bezugsdauer * Channels.Count);	/* Anzahl der zu exportierenden Frames */
                exportFrameNumber = 0;

                //Export the samples around the endtime
                foreach (IScopeChannel channel in Channels)
                {
                    //delets time of last event-export
                    lastEventExportTime = -(long)channel.Acquisition.SampleTime;
                    // Starting one sample time before zero makes a sample at time 0 pass the "t >
                    // last" filter for the first block.
                    lastEventExportTimeArray = -(long)channel.Acquisition.SampleTime;

                    // XY channels need their x acquisition bound first so the display group pairs
                    // x and y values.
                    if (channel is IScopeXYChannel)
                    {
                        //Setting up a new displaygroup
                        SetDisplayGroup(scopeDisplayModes.XY);
                        //Bind x channel and then y channel
                        this.BindChannel(((IScopeXYChannel)(channel)).XAcquisition.FileHandle, channel.Acquisition.FileHandle);
                    }
                    else
                    {
                        if (IsArrayChannel(channel))
                            //Setting up a new displaygroup
                            SetDisplayGroup(scopeDisplayModes.ARRAY);
                        else
                            //Setting up a new displaygroup
                            SetDisplayGroup(scopeDisplayModes.XT);
                        //Binding channel
                        this.BindChannel(channel.Acquisition.FileHandle);
                    }

                    //exporting channels
                    if (!BuildExportEventRowChannel(channel))
                        return false;

                    // Each channel gets its own display group; it is removed before the next one
                    // is set up, and the finally removes it again on early return or exception.
                    this.RemoveGroup();
                }

                return true;
            }
            finally
            {
                this.RemoveGroup();
            }
        }

        /// <summary>
        /// builds (shifts) exporting samples of a channel when channels are exporting in rows
        /// </summary>
        /// <param name="channel">channel to shift the exportvalues in</param>
        /// <returns>true if success</returns>
        private bool BuildExportEventRowChannel(IScopeChannel channel)
        {
            // Array channels are ordered by their own sample time; the display width per block is
            // not estimated for them.
            if (IsArrayChannel(channel))
                return this.OrderArraySamples(channel.Acquisition.SampleTime, 1);
            else
            {
                //get channel sampletime
                uint sampletime = this.GetSampleTimeFromChannel(channel);

                //estimate number of values to be displayed
                SamplesPerBlock = (int)(2 + (BlockWidth / sampletime));

                //order samples
                return this.OrderSamples(this.GetSampleTimeFromChannel(channel), 1);
            }
        }

        /// <summary>
        /// Exports the Data for each sample in a single frame and all channels in one huge frame
        /// </summary>
        private bool ExportChannelsInColumns(System.ComponentModel.BackgroundWorker worker)
        {
            try
            {
                //displaygroup for array channels
                dgArray = ActiveClient.CreateGroup(scopeDisplayModes.ARRAY);
                dgArray.DisplayEvent += new EventHandler<DisplayFrameEventArgs>(this.DisplayEvent);

                // uint.MaxValue marks that no channel of that kind was found; later checks compare
                // against it before using the value.
                uint samplingTimeDisplayGroup = uint.MaxValue;
                uint samplingTimeArrayChannel = uint.MaxValue;

                //set up the new displaygroup
                SetDisplayGroup(scopeDisplayModes.XT);

                foreach (IScopeChannel channel in this.Channels)
                {
                    //bind channels (needed to determine smalest samplingtime of channels and the samplecount)
                    uint si = this.GetSampleTimeFromChannel(channel);

                    if (this.IsArrayChannel(channel))
                    {
                        // Array channels go into the separate dgArray group because they need
                        // their own display width; all other channels share dg.
                        dgArray.BindChannel(this.GetClientChannel(channel.Acquisition.FileHandle));
                        if (si < samplingTimeArrayChannel)
                            samplingTimeArrayChannel = si;
                    }
                    else
                    {
                        if (si < samplingTimeDisplayGroup)
                            samplingTimeDisplayGroup = si;

                        if (channel is IScopeXYChannel)
                            BindChannel(((IScopeXYChannel)channel).XAcquisition.FileHandle);

                        BindChannel(channel.Acquisition.FileHandle);
                    }
                }

                // Two extra samples cover both block edges: BlockWidth 100 and sampletime 10 give
                // 12 samples.
                SamplesPerBlock = (int)(2 + (BlockWidth / samplingTimeDisplayGroup));

                long nsteps = 1 + (this.EndTime - this.StartTime) / BlockWidth;		//Anz. Zeitpunkte

                exportFrameCount = (uint)nsteps;							/* Anzahl der zu exportierenden Frames */
                exportFrameNumber = 0;

                // Seeded one sample before StartTime so the first sample at StartTime is included
                // by the "t > last" filter.
                lastEventExportTime = StartTime - samplingTimeDisplayGroup;
                lastEventExportTimeArray = StartTime - samplingTimeArrayChannel;

                // Progress per step in percent, e.g. 4 steps add 25 each.
                float per = 100 / (float)nsteps;

                //Build export file
                for (int i = 0; i < nsteps; i++)
                {
                    //Cancel exporting
                    if (worker != null)
                        if (worker.CancellationPending)
                        {
                            //Returns from exporting
                            Canceled = true;
                            Warninghandler("Exporting data to event in Columns canceled.");
                            return false;
                        }
                    // Set by the callback through args.Cancel or by an error in DisplayEvent.
                    if (Canceled)
                        return false;

                    // Block start for step i, e.g. StartTime 1000 and BlockWidth 100 give 1200 for
                    // i = 2.
                    long startTime = StartTime + (i * BlockWidth);	//Get starttime of this samples
                    //Export partial block
                    if (((EndTime - startTime) / samplingTimeDisplayGroup) < 1)
                    {
                        if (dgArray.ConnectedChannels > 0 && samplingTimeArrayChannel < uint.MaxValue)
                        {
                            //Orders the display's width with array channels
                            dgArray.SetArrayDisplayWidth(samplingTimeArrayChannel, 1);
                            //Stes cursor on starttime
                            dgArray.Goto(startTime, false);
                            //Gets values
                            this.ReadyEvent.Reset();
                            // GetDisplay raises DisplayEvent asynchronously; ReadyEvent is reset
                            // first so the wait only ends for this request.
                            dgArray.GetDisplay();
                            //Wait for values
                            this.ReadyEvent.WaitOne(this.exportTimeout, false);
                        }
                        // The final partial block is handled by the array group only; no normal
                        // block is ordered for it.
                        break;
                    }
                    //Orders the display's width with array channels
                    if (dgArray.ConnectedChannels > 0 && samplingTimeArrayChannel < uint.MaxValue)
                    {
                        // Array data is fetched one sample time at a time: BlockWidth 100 and
                        // array sample time 20 give 5 requests per block.
                        uint exportseconds = (uint)BlockWidth / samplingTimeArrayChannel;
                        for (int seconddisplay = 0; seconddisplay < exportseconds; seconddisplay++)
                        {
                            //Orders the display's width with array channels
                            dgArray.SetArrayDisplayWidth(samplingTimeArrayChannel, 1);
                            //Stes cursor on starttime
                            dgArray.Goto(StartTime + (i * BlockWidth + seconddisplay * samplingTimeArrayChannel), false);
                            //Gets values
                            this.ReadyEvent.Reset();
                            dgArray.GetDisplay();
                            //Wait for values
                            this.ReadyEvent.WaitOne(this.exportTimeout, false);
                        }
                    }
                    //Order samples
                    if (dg.ConnectedChannels > 0)
                        this.OrderBlock(i, samplingTimeDisplayGroup);

                    //This frame is exported --> next frame
                    exportFrameNumber++;
                    this.AddProgress(per);
                }

                return true;
            }
            finally
            {
                // Both display groups are removed and dgArray disposed on every exit path,
                // including cancellation and exceptions.
                this.RemoveGroup();
                if (dgArray != null)
                {
                    ActiveClient.RemoveGroup(dgArray.ClientHandle);
                    dgArray.Dispose();
                    dgArray = null;
                }
            }
        }

        private long BlockWidth;

        /// <summary>
        /// the delegate for export to call when there are recorded data
        /// </summary>
        private InvokeExportEvent eventdelegate;

        /// <summary>
        /// exportmode for event export
        /// </summary>
        private ExportEventMode mode;

        /// <summary>
        /// displaygroup to display array channels
        /// </summary>
        private DisplayGroup dgArray;

        /// <summary>
        /// amount of exported datablocks
        /// </summary>
        private uint exportFrameCount;

        /// <summary>
        /// number of the currently exported frame
        /// </summary>
        private uint exportFrameNumber;

        /// <summary>
        /// starttime of block in file
        /// </summary>
        private long lastEventExportTime;

        /// <summary>
        /// starttime of block in file
        /// </summary>
        private long lastEventExportTimeArray;
    }
}
