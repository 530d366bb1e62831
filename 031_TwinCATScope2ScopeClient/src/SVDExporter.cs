/*
 * Writes selected scope channels into one file made of a binary header, the recorded data and an
 * XML view configuration. The constructor deletes and recreates the target file. Export then
 * writes a header with one file-handle slot per channel (two per XY channel) and widens the time
 * range to whole seconds. It calls StartExport, with ExportInternal as the override that streams
 * the data through the client, and on success appends the XML view and rewrites the header with
 * the config's offset and size. A cancelled or failed export deletes the files, and errors go to
 * Errorhandler.
 */
using System;
using System.IO;

using TwinCAT.Scope2.Communications;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace TwinCAT.Scope2.ScopeClient
{
    /// <summary>
    /// Provides export of scope-data to scope-file transfer format.
    /// </summary>
    public class SVDExporter : ScopeExporter
    {
        /// <summary>
        /// Initializes the exporter.
        /// </summary>
        /// <param name="ExportKonfig">ExportKonfiguration for the exporter</param>
        /// <param name="ActiveClient">Client that will export the data</param>
        public SVDExporter(ExportKonfiguration ExportKonfig, TcAdsScopeClient ActiveClient)
            : base(ExportKonfig, ActiveClient)
        {
            // The type check sits outside the try, so a wrong format type reaches the caller
            // without passing through Errorhandler.
            if (!(ExportKonfig.Format_Properties is SVDProperties))
            {
                throw new ArgumentException("Invalid ExportKonfiguration", "ExportKonfig");
            }

            // From here on, errors, including a failure to delete or create the file, are reported
            // to Errorhandler and then rethrown, so construction fails as a whole.
            try
            {
                if (ExportKonfig.ScopeView == null)
                {
                    throw new ArgumentException("ScopeView within ExportKonfig is null");
                }

                // Create exportstream and check if existing
                InitFileStream();
            }
            catch (Exception exc)
            {
                Errorhandler(exc);
                throw exc;
            }
        }

        /// <summary>
        /// Leaves ExportStream open on an empty file at FilePath; every later step writes to or
        /// seeks in this one stream.
        /// </summary>
        private void InitFileStream()
        {
            if (new FileInfo(FilePath).Exists == true)
            {
                File.Delete(FilePath);
            }
            ExportStream = File.Create(FilePath);
        }

        /// <summary>
        /// Exports max-min data for all channels in the view from 
        /// startTime to endTime from the client to the given file and 
        /// writes the corresponding scope informations to the file.
        /// </summary>
        /// <returns>true if export was successful; otherwise false</returns>
        public override bool Export()
        {
            try
            {
                // Runs before the transfer because it also moves StartTime and EndTime to a
                // whole-second range, which ExportInternal passes to the client.
                IScopeView SVDView = CreateHeaderAndView();

                // Only a result of OK leads to the XML config being appended and the header
                // completed.
                if (this.StartExport() == DialogResult.OK)
                {
                    this.WriteConfig(SVDView);
                    this.ExportStream.Close();
                    Informationhandler(string.Format("SVD-Export to '{0}' succeeded.", FilePath));
                    return true;
                }
                else
                {
                    // ExportInternal sets Canceled when the client's ExportData returns false;
                    // that case deletes the files without an error, while any other non-OK result
                    // becomes an exception handled below.
                    if (this.Canceled)
                    {
                        this.DeleteFiles();
                    }
                    else
                    {
                        throw new ApplicationException(string.Format("SVD-Export to '{0}' failed: Enable tracing for more informations!", FilePath));
                    }
                }
                return false;
            }
            catch (Exception exc)
            {
                // Any exception, including the failure thrown above or one raised while building
                // the header, removes the partial output before it is reported.
                this.DeleteFiles();
                Errorhandler(exc);
                return false;
            }
            finally
            {
                // Closes the stream on every path, so the file is released even after an error; on
                // success it was already closed once above.
                if (ExportStream != null)
                {
                    ExportStream.Close();
                }
            }
        }

        /// <summary>
        /// Sets the export time to a multiple of seconds
        /// and ensures that endtime is inside the client's timerange.
        /// </summary>
        /// <returns>Length of the export</returns>
        private Int64 SetExportTime()
        {
            // Lengths that are already whole seconds skip the block below and are returned
            // unchanged, without checking the client's range.
            Int64 datalength = this.EndTime - this.StartTime;

            if (datalength % (TwinCAT.PlcOpen.DateAndTime.NanoSec100PerSec) != 0)
            {
                // Rounds up to the next whole second: with NanoSec100PerSec units per second, a
                // length of 2.5 seconds gives 2 s + 1 s = 3 s.
                Int64 timediff = (((datalength / TwinCAT.PlcOpen.DateAndTime.NanoSec100PerSec) * TwinCAT.PlcOpen.DateAndTime.NanoSec100PerSec) + TwinCAT.PlcOpen.DateAndTime.NanoSec100PerSec);
                Int64 newEnd = StartTime + timediff;
                Int64 newStart = StartTime;
                // If the widened range runs past the client's end, it is shifted back to end
                // there, keeping the rounded length.
                if (newEnd > ActiveClient.EndTime)
                {
                    newStart = ActiveClient.EndTime - timediff;
                    newEnd = ActiveClient.EndTime;
                }
                // If the shift would start before the client's data, nothing is changed and the
                // unrounded length is returned. Example: the client holds 0 to 2.8 s and the
                // request is 0.5 to 2.8 s (2.3 s); rounding gives 3 s, and newEnd at 3.5 s exceeds
                // 2.8 s. newStart would then be -0.2 s, so 2.3 s is kept.
                if (newStart >= ActiveClient.StartTime)
                {
                    StartTime = newStart;
                    EndTime = newEnd;
                    datalength = timediff;
                }
            }
            return datalength;
        }

        /// <summary>
        /// Creates header and view with data informations.
        /// </summary>
        /// <returns>Created view</returns>
        private IScopeView CreateHeaderAndView()
        {
            ExportStream.Seek(0, SeekOrigin.Begin);
            BinaryWriter writer = new BinaryWriter(ExportStream);
            // Counts header slots: one per channel, plus a second for each XY channel, which
            // stores X and Y data separately.
            int indexHandle = 0;
            //Artificial scopeView with max channels
            foreach (IScopeChannel channel in Channels)
            {
                indexHandle++;
                if (channel is IScopeXYChannel)
                {
                    indexHandle++;
                }
            }
            // Sizes the header's ChannelInfos to the slot count; CreateSerializableView then fills
            // them in chart order.
            DataConfigFileHeader SVDHeader = new DataConfigFileHeader(indexHandle);

            ScopeViewSerializable SVDView = CreateSerializableView(this.Channels, ref SVDHeader);

            // Stores the possibly rounded length as the view's record time; the call also updates
            // StartTime and EndTime for the transfer.
            SVDView.Operating.RecordTime = this.SetExportTime();

            ExportStream.Seek(0, SeekOrigin.Begin);
            // Writes the header with the channel handles but no config position yet; WriteConfig
            // rewrites it once the XML has been appended.
            SVDHeader.ToStream(writer);
            // Rewinding leaves the stream at the header, which the data export reads first; it
            // writes the data behind the header.
            this.ExportStream.Seek(0, SeekOrigin.Begin);
            return SVDView;
        }

        /// <summary>
        /// Reads the header back from the start of the file so that the channel handles written
        /// earlier are kept. ConfigStart becomes the current file length, which is the end of the
        /// data, and ConfigSize the number of bytes the XML serializer appends. The header is then
        /// written again at position 0.
        /// </summary>
        private void WriteConfig(IScopeView SVDView)
        {
            ExportStream.Position = 0;
            DataConfigFileHeader SVDHeader = new DataConfigFileHeader(ExportStream);
            SVDHeader.ConfigStart = ExportStream.Length;
            ExportStream.Seek(0, SeekOrigin.End);
            ScopeXmlSerializer.WriteScope(SVDView, ExportStream);
            SVDHeader.ConfigSize = ExportStream.Position - SVDHeader.ConfigStart;
            ExportStream.Position = 0;
            SVDHeader.ToStream(ExportStream);
        }

        /// <summary>
        /// Creates a view which contains only the given channels
        /// </summary>
        /// <param name="channels">List of channels which should be shown in the scopeview</param>
        /// <param name="fileheader">Handles</param>
        /// <returns>The reduced scopeview</returns>
        private ScopeViewSerializable CreateSerializableView(List<IScopeChannel> channels, ref DataConfigFileHeader fileheader)
        {
            // IdentHandle values start at 1 and count channels, while indexFile is a 0-based index
            // into ChannelInfos that counts file slots, so the two diverge after the first XY
            // channel.
            int indexHandle = 1;
            int indexFile = 0;
            // Walks the exporter's ScopeView, copies each chart and axis as empty shells, and adds
            // only the channels that are in the given list.
            ScopeViewSerializable serializableView = ScopeViewSerializable.CreateEmpty(ScopeView);
            foreach (IScopeChart Chart in this.ScopeView.Charts)
            {
                ScopeChartSerializable serializableChart = ScopeChartSerializable.CreateEmpty(Chart);
                scopeDisplayModes displayMode = Chart.ChartType;
                switch (displayMode)
                {
                    case scopeDisplayModes.XT:
                    case scopeDisplayModes.YTOverwrite:
                        foreach (IScopeYAxis YAxis in Chart.YAxes)
                        {
                            ScopeYAxisSerializable serializableAxis = ScopeYAxisSerializable.CreateEmpty(YAxis);
                            foreach (IScopeChannel Channel in YAxis.Channels)
                            {
                                if (channels.Contains(Channel) == true)
                                {
                                    ScopeChannelSerializable serializableChannel = new ScopeChannelSerializable(Channel);
                                    // A YT channel uses one file slot, holding its acquisition's
                                    // file handle.
                                    fileheader.ChannelInfos[indexFile++].Handle = serializableChannel.Acquisition.FileHandle;
                                    serializableChannel.IdentHandle = indexHandle++;
                                    serializableAxis.Channels.Add(serializableChannel);
                                }
                            }
                            // Axes with no exported channel are dropped.
                            if (serializableAxis.Channels.Count > 0)
                            {
                                serializableChart.YAxes.Add(serializableAxis);
                            }
                        }
                        break;
                    case scopeDisplayModes.XY:
                        foreach (IScopeXYAxis XYAxis in Chart.XYAxes)
                        {
                            ScopeXYAxisSerializable serializableAxis = ScopeXYAxisSerializable.CreateEmpty(XYAxis);
                            foreach (IScopeXYChannel XYChannel in XYAxis.XYChannels)
                            {
                                if (channels.Contains(XYChannel) == true)
                                {
                                    // An XY channel takes two file slots, Y data first and then X
                                    // data, but only one IdentHandle. Example: a YT channel
                                    // followed by an XY channel gets IdentHandles 1 and 2 and
                                    // slots 0, 1 and 2.
                                    ScopeXYChannelSerializable serializableChannel = new ScopeXYChannelSerializable(XYChannel);
                                    // channel-file handle
                                    fileheader.ChannelInfos[indexFile++].Handle = XYChannel.Acquisition.FileHandle;
                                    // x-channel-file handle
                                    fileheader.ChannelInfos[indexFile++].Handle = XYChannel.XAcquisition.FileHandle;
                                    serializableChannel.IdentHandle = indexHandle++;
                                    serializableAxis.XYChannels.Add(serializableChannel);
                                }
                            }
                            if (serializableAxis.XYChannels.Count > 0)
                            {
                                serializableChart.XYAxes.Add(serializableAxis);
                            }
                        }
                        break;
                    case scopeDisplayModes.ARRAY:
                        // Array charts keep their axes in YAxes; each is taken as an
                        // IScopeArrayAxis and handled like a YT axis, with one slot per channel.
                        foreach (IScopeArrayAxis ArrayAxis in Chart.YAxes)
                        {
                            ScopeArrayAxisSerializable serializableAxis = ScopeArrayAxisSerializable.CreateEmpty(ArrayAxis);
                            foreach (IScopeChannel Channel in ArrayAxis.Channels)
                            {
                                if (channels.Contains(Channel) == true)
                                {
                                    ScopeChannelSerializable serializableChannel = new ScopeChannelSerializable(Channel);
                                    fileheader.ChannelInfos[indexFile].Handle = serializableChannel.Acquisition.FileHandle;
                                    serializableChannel.IdentHandle = indexHandle++;
                                    indexFile++;
                                    serializableAxis.Channels.Add(serializableChannel);
                                }
                            }
                            if (serializableAxis.Channels.Count > 0)
                            {
                                serializableChart.YAxes.Add(serializableAxis);
                            }
                        }
                        break;
                }
                // Charts left without axes are dropped, and so are charts of any other display
                // mode, since no case adds axes for them.
                if (serializableChart.XYAxes.Count > 0 || serializableChart.YAxes.Count > 0)
                {
                    serializableView.Charts.Add(serializableChart);
                }
            }
            return serializableView;
        }

        /// <summary>
        /// Callback for e.g. scopeView-update.
        /// </summary>
        protected override void DisplayEvent(object sender, DisplayFrameEventArgs e) { }

        /// <summary>
        /// Exports max-min data with eventhandlers.
        /// </summary>
        /// <param name="worker">backgroundworker to report progress with or cancel</param>
        /// <param name="e">event arguments for cancelling</param>
        /// <returns>true if export was successful; otherwise false</returns>
        protected override bool ExportInternal(BackgroundWorker worker, DoWorkEventArgs e)
        {
            try
            {
                // The client writes the data for the adjusted range into ExportStream, which
                // CreateHeaderAndView left at position 0; Channels.Count is the channel count, not
                // the slot count.
                if (!ActiveClient.ExportData(ExportStream, worker, e, StartTime, EndTime, Channels.Count))
                {
                    // A false result counts as cancellation; Canceled makes Export delete the
                    // files without reporting an error.
                    e.Cancel = true;
                    Canceled = true;
                    return false;
                }

                return true;
            }
            catch (Exception exc)
            {
                // An exception cancels the worker but leaves Canceled unset, so Export treats the
                // outcome as a failure and reports it again through its own exception.
                e.Cancel = true;
                Errorhandler(exc);
                return false;
            }
        }

    }
}
