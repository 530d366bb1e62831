/*
 * Writes the samples of a scope recording into a binary file, using a header that is built first
 * and written last. Export creates the data file and builds one channel header per enabled
 * channel, or one per data usage when a channel has several. It moves the stream past the space
 * reserved for the header, and then StartExport runs the sample transfer. For each channel,
 * ExportInternal and ExportChannel first call SetActualScale, then pick the writer delegates and
 * bind the channel; DisplayEvent then writes every incoming frame through those delegates. Once
 * all channels are done, the header, now holding each channel's data offset, size and sample
 * count, goes to the start of the file or to a separate file named after the data file with "h"
 * appended.
 */
namespace TwinCAT.Measurement.Scope.API.Export
{
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using TwinCAT.Utilities;
    using TwinCAT.Scope2.ScopeClient;
    using TwinCAT.Measurement.Scope.API.Model;
    using TwinCAT.Scope2.Communications;

    /// <summary>
    /// Exporter for files with the ".svb" extension; the per-channel fields below are rewritten
    /// each time a channel starts, so channels are exported one after another, never in parallel.
    /// </summary>
    internal class BINExporter : ScopeExporter
    {
        /// <summary>
        /// When true, sample data starts at offset 0 of the data file and the header is written to
        /// a separate file, FilePath + "h", which this class also deletes on failure.
        /// </summary>
        private readonly bool excludeHeader;
        /// <summary>
        /// Header flags; the XYScaling bit picks which scale and offset SetActualScale uses, and
        /// the whole value is handed to every BinaryChannelHeader.
        /// </summary>
        private readonly HeaderKonfig header;
        /// <summary>
        /// Inverse of ExcludeTimeLines; when true each sample is preceded by a 4-byte uint time,
        /// which is why sample counts divide by VariableSize + 4.
        /// </summary>
        private readonly bool IncludeTimeLines;
        /// <summary>
        /// Wraps the data stream; it is kept after the stream is swapped for the header file, so it
        /// must be flushed before that swap.
        /// </summary>
        private BinaryWriter writer;
        /// <summary>
        /// Built before any data is written so that each channel's DataStartPosition, DataSize and
        /// SampleCount can be filled in during export, and serialized only at the end.
        /// </summary>
        private BinaryFileHeader fileheader;
        private delegate void WriteValueToFile(object Value);
        private delegate void WriteDefaultValueToFile(Type t);
        private delegate void WriteDelegate(object value);

        /// <summary>
        /// Scaling and layout values of the channel currently being exported, set by
        /// SetActualScale; a factor of 1.0, an offset of 0 and an all-ones mask leave values
        /// unchanged.
        /// </summary>
        private double ActualOffset;
        private double ActualScaleFactor = 1.0;
        private bool ActualScale;
        private ulong ActualBitMask = ulong.MaxValue;
        private int ActualArrayLength;
        private uint ActualSampleTime;
        /// <summary>
        /// Time, relative to StartTime, of the last sample written or filled; each channel starts
        /// it at minus its sample time so that a first sample at time 0 matches the "one sample
        /// time later" test.
        /// </summary>
        private long lastExportTime;
        /// <summary>
        /// Delegates picked per channel (scalar or array, scaled or raw) so that DisplayEvent does
        /// not have to branch on the channel kind for each value.
        /// </summary>
        private WriteDefaultValueToFile writeDefaultValueToFile;
        private WriteValueToFile writeValueToFile;

        /// <summary>
        /// Rejects with ArgumentException any configuration whose Format_Properties is not
        /// BINProperties, so the fields below can always be read from it.
        /// </summary>
        public BINExporter(ExportConfiguration ExportKonfig, TcAdsScopeClient ActiveClient)
            : base(ExportKonfig, ActiveClient)
        {
            BINProperties properties;

            if (ExportKonfig.Format_Properties is BINProperties)
            {
                properties = ExportKonfig.Format_Properties as BINProperties;
            }
            else
            {
                throw new ArgumentException(TwinCAT.Measurement.Scope.API.Properties.Resource.BINExporter_BINExporter_Invalid_ExportKonfiguration, "ExportKonfig");
            }

            excludeHeader = properties.ExcludeHeader;
            header = properties.Header;
            IncludeTimeLines = !properties.ExcludeTimeLines;
        }

        /// <summary>
        /// Exportierter Methode in eine Inforcore Binäradatei.
        /// </summary>
        /// <returns> True für ein gelungene Export; false für ein fehlgeschlagene Export </returns>
        public override bool Export()
        {
            // Holds the headers in the same order in which ExportInternal walks the enabled
            // channels and their usages, because the shared index later selects headers by
            // position.
            List<BinaryChannelHeader> headerChannel;

            try
            {
                InitExport();

                ExportStream = File.Create(FilePath);

                headerChannel = new List<BinaryChannelHeader>();
                foreach (Channel channel in Channels)
                {
                    if (channel.Enabled)
                    {
                        DataUsage[] datausages = channel.GetDataUsages();

                        if (datausages.Length > 1)
                        {
                            foreach (DataUsage usage in datausages)
                            {
                                // A channel with several data usages gets a separate header for
                                // each, named with the channel name followed by the usage in
                                // parentheses, and its own interpreter for that usage.
                                headerChannel.Add(new BinaryChannelHeader(string.Format("{0} ({1})", channel.Name, usage), channel.FirstOrDefault(x => x.Usage == usage), Encoding.UTF8, this.header));
                            }
                        }
                        else
                        {
                            headerChannel.Add(new BinaryChannelHeader(channel.Name, channel.FirstOrDefault(), Encoding.UTF8, this.header));
                        }
                    }
                }

                // The header size is taken from this object, so all channel headers must be added
                // before it is built.
                fileheader = new BinaryFileHeader(ScopeName, StartTime, EndTime, headerChannel.ToArray(), Encoding.UTF8);
                // With a separate header file the data starts at 0; otherwise HeaderSize bytes are
                // skipped and filled in at the end by rewinding the stream.
                if (excludeHeader)
                {
                    ExportStream.Seek(0L, SeekOrigin.Begin);
                }
                else
                {
                    ExportStream.Seek(fileheader.HeaderSize, SeekOrigin.Begin);
                }

                writer = new BinaryWriter(ExportStream);

                // Flushing first is needed because the stream is then closed or rewound, and
                // buffered samples would otherwise be lost or written at the wrong position.
                if (this.StartExport() == true)
                {
                    writer.Flush();

                    //correct header
                    if (excludeHeader)
                    {
                        // The data stream is closed and ExportStream is replaced by a new header
                        // file, overwriting an existing one; the finally block below then closes
                        // this header file.
                        ExportStream.Close();
                        if (File.Exists(this.FilePath + "h"))
                        {
                            File.Delete(this.FilePath + "h");
                        }
                        ExportStream = File.Create(this.FilePath + "h");
                    }
                    else
                    {
                        ExportStream.Seek(0L, SeekOrigin.Begin);
                    }

                    // Written only now, after every channel has set its DataStartPosition,
                    // DataSize and SampleCount.
                    fileheader.ToWriter(ExportStream);

                    Informationhandler(string.Format(TwinCAT.Measurement.Scope.API.Properties.Resource.BINExporter_Export_Binary_Export_to___0___succeeded_, FilePath));

                    return true;
                }
                else
                {
                    // A user cancel deletes the output and returns false quietly; any other
                    // failure throws, and the catch below deletes the files and reports the error.
                    if (Canceled)
                    {
                        DeleteFiles();
                    }
                    else
                    {
                        throw new ApplicationException(string.Format(TwinCAT.Measurement.Scope.API.Properties.Resource.BINExporter_Export_Binary_Export_to___0___failed__Enable_tracing_for_more_informations_, FilePath));
                    }
                    return false;
                }
            }
            catch (Exception exc)
            {
                // Any exception, including the one thrown just above, removes the partial data
                // file and its header file before the error is passed to Errorhandler.
                DeleteFiles();
                Errorhandler(exc);
                return false;
            }
            finally
            {
                // Closes whichever stream ExportStream refers to at this point: the data file, or
                // the header file created for an excluded header.
                if (ExportStream != null)
                {
                    ExportStream.Close();
                }
            }
        }

        /// <summary>
        /// Exportiert interne die Daten zwischen BackgroundWorker
        /// </summary>
        /// <param name="worker"> Referentz zum BackgroundWorker </param>
        /// <param name="e"> Argumente die zwischen beiden ausgetauscht wird </param>
        /// <returns> True für ein gelungene Export; false für ein fehlgeschlagene Export </returns>
        protected override bool ExportInternal(BackgroundWorker worker, DoWorkEventArgs e)
        {
            try
            {
                // Shared by reference with every channel export, so each exported channel or usage
                // fills the next entry of fileheader.ChannelHeader.
                int index = 0;

                foreach (Channel channel in Channels)
                {
                    // A false result stops the loop, so later channels are not exported and the
                    // worker result is set to false.
                    if (!ExportChannel(channel, ref index))
                    {
                        e.Result = false;
                        return false;
                    }
                }

                return true;
            }
            catch (Exception exc)
            {
                // Exceptions cancel the worker and are reported wrapped with the file path;
                // ExportChannel has already reported the inner error once.
                e.Cancel = true;
                Errorhandler(new Exception(string.Format(TwinCAT.Measurement.Scope.API.Properties.Resource.BINExporter_ExportInternal_Error_on_exporting_data_to___0__, FilePath), exc));

                return false;
            }
        }

        /// <summary>
        /// Exportiert den übergebenen Channel als Binäresformat(le16).
        /// </summary>
        /// <param name="channel">Channel der Exportiert werden soll</param>
        /// <param name="index">gibt die aktuelle Position im Header an</param>
        /// <returns> True für ein gelungene Export; false für ein fehlgeschlagene Export </returns>
        private bool ExportChannel(Channel channel, ref int index)
        {
            try
            {
                // The display mode is set even for disabled channels; DisplayEvent relies on the
                // ARRAY mode to reject frames that lack time stamps.
                if (channel.IsArrayChannel())
                {
                    SetDisplayGroup(scopeDisplayModes.ARRAY);
                }
                else
                {
                    SetDisplayGroup(scopeDisplayModes.XT);
                }

                if (channel.Enabled)
                {
                    // An array channel is exported once, through its first interpreter; a scalar
                    // channel is exported once per data usage, each pass advancing the index.
                    if (channel.IsArrayChannel())
                    {
                        return Export_ArrayChannel(channel, ref index);
                    }
                    else
                    {
                        foreach (var usage in channel.GetDataUsages())
                        {
                            if (!Export_Channel(channel, ref index, usage))
                            {
                                return false;
                            }
                        }
                    }
                }

                return true;
            }
            catch (Exception exc)
            {
                // The error is reported here and rethrown, so the caller also sees it and cancels
                // the export.
                Errorhandler(exc);
                throw;
            }
            finally
            {
                // The display group set above is removed on every exit, so the next channel starts
                // with a fresh group.
                if (dg != null)
                {
                    RemoveGroup();
                }
            }
        }

        private bool Export_Channel(Channel channel, ref int index, DataUsage usage)
        {
            // SetActualScale must run before the delegates are chosen, because ActualScale decides
            // between the scaled and raw writer.
            AcquisitionInterpreter inter = channel.FirstOrDefault(x => x.Usage == usage);
            SetActualScale(inter);

            writeDefaultValueToFile = WriteDefaultValue;
            if (ActualScale == true)
            {
                writeValueToFile = WriteValueScaled;
            }
            else
            {
                writeValueToFile = WriteValue;
            }

            uint SampleTime = GetSampleTimeFromChannel(channel);
            // Unary minus on a uint gives a long, so lastExportTime becomes negative; with
            // SampleTime 10 it is -10, and a first sample at time 0 gives 0 - (-10) = 10, a match.
            this.lastExportTime = -SampleTime;

            BindChannel(FindClientChannel(inter));

            // Recorded before any sample is written, so DataSize is the difference between the
            // stream positions before and after this channel.
            fileheader.ChannelHeader[index].DataStartPosition = ExportStream.Position;

            // The second argument is 0.5 when the channel holds two acquisitions and 1 otherwise;
            // a false result ends this channel at once and makes ExportInternal stop the whole
            // export.
            if (!OrderSamples(SampleTime, channel.ContainedAcquisitions.Count() == 2 ? 0.5f : 1f))
            {
                return false;
            }

            UnbindChannel(FindClientChannel(inter));

            // Integer division turns the byte count into records; for example, with VariableSize 4
            // and time lines, 800 bytes give 800 / 8 = 100 samples.
            fileheader.ChannelHeader[index].DataSize = ExportStream.Position - fileheader.ChannelHeader[index].DataStartPosition;
            int variablesize = this.IncludeTimeLines ? fileheader.ChannelHeader[index].VariableSize + 4 : fileheader.ChannelHeader[index].VariableSize;
            fileheader.ChannelHeader[index].SampleCount = fileheader.ChannelHeader[index].DataSize / variablesize;
            index++;

            return true;
        }

        private bool Export_ArrayChannel(Channel channel, ref int index)
        {
            AcquisitionInterpreter inter = channel.FirstOrDefault();
            // Unlike the scalar path, the finally block fills in the header and unbinds the
            // channel even when OrderSamples returns false or throws.
            try
            {
                SetActualScale(inter);

                writeDefaultValueToFile = WriteDefaultArrayValue;
                if (ActualScale == true)
                {
                    writeValueToFile = WriteArrayValueScaled;
                }
                else
                {
                    writeValueToFile = WriteArrayValue;
                }

                uint SampleTime = GetSampleTimeFromChannel(channel);
                this.lastExportTime = -SampleTime;

                BindChannel(FindClientChannel(inter));

                fileheader.ChannelHeader[index].DataStartPosition = ExportStream.Position;

                // Array samples are ordered with a factor of 1 regardless of how many acquisitions
                // the channel holds.
                return OrderSamples(SampleTime, 1f);
            }
            finally
            {
                // DataSize and SampleCount are computed as for scalar channels, with VariableSize
                // as the size of one record, plus 4 bytes when time lines are included.
                fileheader.ChannelHeader[index].DataSize = ExportStream.Position - fileheader.ChannelHeader[index].DataStartPosition;
                int variablesize = this.IncludeTimeLines ? fileheader.ChannelHeader[index].VariableSize + 4 : fileheader.ChannelHeader[index].VariableSize;
                fileheader.ChannelHeader[index].SampleCount = fileheader.ChannelHeader[index].DataSize / variablesize;
                index++;

                UnbindChannel(FindClientChannel(inter));
            }
        }

        private void SetActualScale(AcquisitionInterpreter inter)
        {
            // With XYScaling set, the interpreter's OffsetResult and ScaleResult are used instead
            // of its Offset and ScaleFactor.
            bool result = (header & HeaderKonfig.XYScaling) == HeaderKonfig.XYScaling;

            ActualOffset = result ? inter.OffsetResult : inter.Offset;
            ActualScaleFactor = result ? inter.ScaleResult : inter.ScaleFactor;
            ActualBitMask = inter.BitMask;
            ActualArrayLength = inter.Acquisition.ArrayLength;
            ActualSampleTime = inter.Acquisition.SampleTime;
            // Scaling is switched on only when the base ScaleValues flag is set and at least one
            // of factor, offset or mask differs from identity; factor 1, offset 0 and mask
            // ulong.MaxValue keep the faster raw writer.
            ActualScale = ScaleValues && (ActualScaleFactor != 1.0 || ActualOffset != 0.0 || ActualBitMask != ulong.MaxValue);
        }

        /// <summary>
        /// Exportieren des Channels auf die jeweilige Binär-Datei.
        /// </summary>
        protected override void DisplayEvent(object sender, DisplayFrameEventArgs e)
        {
            try
            {
                // Frames that only refresh the time carry no samples to write.
                if (e.RefreshTimeOnly)
                {
                    return;
                }

                DisplayGroup display = sender as DisplayGroup;

                if (display != null)
                {
                    foreach (DisplayFrameEventArgs.ChannelFrame channelFrame in e.ChannelFrames)
                    {
                        // An array frame without time stamps cannot be placed in time, so the
                        // export fails with the server-version error message.
                        if ((display.DisplayMode == scopeDisplayModes.ARRAY) && (channelFrame.Times.Count == 0))
                        {
                            throw new InvalidOperationException(TwinCAT.Measurement.Scope.API.Properties.Resource.Export_Error_ScopeServerVersion);
                        }

                        for (int i = 0; i < channelFrame.Times.Count; i++)
                        {
                            // Times are made relative to StartTime and later written as a 4-byte
                            // uint, so the timeline in the file starts at the export start time.
                            long time = channelFrame.Times[i] - StartTime;

                            //wird der Wert zum Zeitpunkt getriggert
                            if ((time - lastExportTime) == ActualSampleTime)
                            {
                                // A sample exactly one sample time after the last written one is
                                // written with its optional time stamp; samples at the same time
                                // or less than one step later are skipped.
                                lastExportTime = time;

                                if (IncludeTimeLines)
                                {
                                    writer.Write((uint)time);
                                }

                                // Only the first frame of each channel frame supplies values, at
                                // the same index as the time stamp.
                                writeValueToFile(channelFrame.FirstFrame().Values[i]);
                            }
                            else if (lastExportTime != time)
                            {
                                //fehlt ein Wert ?
                                if ((lastExportTime + ActualSampleTime) < time)
                                {
                                    //den gleichen Wert erneut vergleichen
                                    i--;
                                    // Gap filling, for example with sample time 10, last 20 and
                                    // time 50: zeros are written for 30 and 40, and the i--
                                    // revisits the sample, which then matches at 50 - 40 = 10.
                                    lastExportTime = lastExportTime + ActualSampleTime;
                                    if (IncludeTimeLines)
                                    {
                                        writer.Write((uint)lastExportTime);
                                    }

                                    // The zero value takes its type from the frame's first value,
                                    // so a filled record has the same width as a real one; for
                                    // arrays, the element type decides.
                                    writeDefaultValueToFile(channelFrame.FirstFrame().Values[0].GetType());
                                }
                                else if ((lastExportTime + ActualSampleTime) > time)
                                {
                                    continue;
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception exc)
            {
                // Failures here are not rethrown; they set Error and are reported twice, once as
                // the original exception and once with a generic message.
                Error = true;
                Errorhandler(exc);
                Errorhandler(new Exception(TwinCAT.Measurement.Scope.API.Properties.Resource.BINExporter_DisplayEvent_Writing_data_to_binary_file_failed_));
            }
            finally
            {
                // Signalled on every exit, including the early return for time-only frames, so
                // whatever waits on ReadyEvent after each frame can continue.
                ReadyEvent.Set();
            }
        }

        /// <summary>
        /// Integer values are masked before scaling, for example an Int16 0x1234 with mask 0xFF
        /// gives 52, then 52 * 2 + 1 = 105 for factor 2 and offset 1; float values are not masked
        /// and booleans are written unchanged.
        /// </summary>
        private void WriteValueScaled(object value)
        {
            // Convert rounds the double result to the nearest value of the same type and throws
            // OverflowException when it is out of range, which DisplayEvent catches; any other
            // value type writes nothing.
            if (value is Boolean)
                writer.Write((Boolean)value);
            else if (value is SByte)
                writer.Write(Convert.ToSByte(((SByte)value & (SByte)ActualBitMask) * ActualScaleFactor + ActualOffset));
            else if (value is Int16)
                writer.Write(Convert.ToInt16(((Int16)value & (Int16)ActualBitMask) * ActualScaleFactor + ActualOffset));
            else if (value is Int32)
                writer.Write(Convert.ToInt32(((Int32)value & (Int32)ActualBitMask) * ActualScaleFactor + ActualOffset));
            else if (value is Int64)
                writer.Write(Convert.ToInt64(((Int64)value & (Int64)ActualBitMask) * ActualScaleFactor + ActualOffset));
            else if (value is Single)
                writer.Write(Convert.ToSingle(((Single)value) * ActualScaleFactor + ActualOffset));
            else if (value is Double)
                writer.Write(((Double)value) * ActualScaleFactor + ActualOffset);
            else if (value is Byte)
                writer.Write(Convert.ToByte(((Byte)value & (Byte)ActualBitMask) * ActualScaleFactor + ActualOffset));
            else if (value is UInt16)
                writer.Write(Convert.ToUInt16(((UInt16)value & (UInt16)ActualBitMask) * ActualScaleFactor + ActualOffset));
            else if (value is UInt32)
                writer.Write(Convert.ToUInt32(((UInt32)value & (UInt32)ActualBitMask) * ActualScaleFactor + ActualOffset));
            else if (value is UInt64)
                writer.Write(Convert.ToUInt64(((UInt64)value & ActualBitMask) * ActualScaleFactor + ActualOffset));
        }

        /// <summary>
        /// Writes the value in its own width and in BinaryWriter's little-endian order; an unlisted
        /// type writes nothing, which would shorten that record.
        /// </summary>
        private void WriteValue(object value)
        {
            if (value is Boolean)
                writer.Write((Boolean)value);
            else if (value is SByte)
                writer.Write((SByte)value);
            else if (value is Int16)
                writer.Write((Int16)value);
            else if (value is Int32)
                writer.Write((Int32)value);
            else if (value is Int64)
                writer.Write((Int64)value);
            else if (value is Double)
                writer.Write((Double)value);
            else if (value is Single)
                writer.Write((Single)value);
            else if (value is Byte)
                writer.Write((Byte)value);
            else if (value is UInt16)
                writer.Write((UInt16)value);
            else if (value is UInt32)
                writer.Write((UInt32)value);
            else if (value is UInt64)
                writer.Write((UInt64)value);
        }

        /// <summary>
        /// Writes a zero of the same width as the type, so a filled gap keeps every record the same
        /// size.
        /// </summary>
        private void WriteDefaultValue(Type t)
        {
            if (t == typeof(Boolean))
                writer.Write(false);
            else if (t == typeof(SByte))
                writer.Write((SByte)0);
            else if (t == typeof(Int16))
                writer.Write((Int16)0);
            else if (t == typeof(Int32))
                writer.Write((Int32)0);
            else if (t == typeof(Int64))
                writer.Write((Int64)0);
            else if (t == typeof(Single))
                writer.Write((Single)0);
            else if (t == typeof(Double))
                writer.Write((Double)0);
            else if (t == typeof(Byte))
                writer.Write((Byte)0);
            else if (t == typeof(UInt16))
                writer.Write((UInt16)0);
            else if (t == typeof(UInt32))
                writer.Write((UInt32)0);
            else if (t == typeof(UInt64))
                writer.Write((UInt64)0);
        }

        /// <summary>
        /// Elements are written one after another with no length prefix; the record size comes from
        /// the header's VariableSize.
        /// </summary>
        private void WriteArrayValue(object values)
        {
            if (values is Boolean[])
            {
                foreach (Boolean value in (Boolean[])values)
                {
                    writer.Write(value);
                }
            }
            else if (values is SByte[])
            {
                foreach (SByte value in (SByte[])values)
                {
                    writer.Write(value);
                }
            }
            else if (values is Int16[])
            {
                foreach (Int16 value in (Int16[])values)
                {
                    writer.Write(value);
                }
            }
            else if (values is Int32[])
            {
                foreach (Int32 value in (Int32[])values)
                {
                    writer.Write(value);
                }
            }
            else if (values is Int64[])
            {
                foreach (Int64 value in (Int64[])values)
                {
                    writer.Write(value);
                }
            }
            else if (values is Single[])
            {
                foreach (Single value in (Single[])values)
                {
                    writer.Write(value);
                }
            }
            else if (values is Double[])
            {
                foreach (Double value in (Double[])values)
                {
                    writer.Write(value);
                }
            }
            else if (values is Byte[])
            {
                foreach (Byte value in (Byte[])values)
                {
                    writer.Write(value);
                }
            }
            else if (values is UInt16[])
            {
                foreach (UInt16 value in (UInt16[])values)
                {
                    writer.Write(value);
                }
            }
            else if (values is UInt32[])
            {
                foreach (UInt32 value in (UInt32[])values)
                {
                    writer.Write(value);
                }
            }
            else if (values is UInt64[])
            {
                foreach (UInt64 value in (UInt64[])values)
                {
                    writer.Write(value);
                }
            }
        }

        /// <summary>
        /// Applies per element the same mask, scale and offset rule as WriteValueScaled; boolean
        /// arrays are written unscaled.
        /// </summary>
        private void WriteArrayValueScaled(object values)
        {
            if (values is Boolean[])
            {
                foreach (Boolean value in (Boolean[])values)
                {
                    writer.Write(value);
                }
                return;
            }

            WriteDelegate Write;

            if (values is SByte[])
            {
                Write = delegate(object o) { writer.Write(Convert.ToSByte(((SByte)o & (SByte)this.ActualBitMask) * this.ActualScaleFactor + this.ActualOffset)); };
                foreach (SByte value in (SByte[])values)
                {
                    Write(value);
                }
                return;
            }

            if (values is Int16[])
            {
                Write = delegate(object o) { writer.Write(Convert.ToInt16(((Int16)o & (Int16)this.ActualBitMask) * this.ActualScaleFactor + this.ActualOffset)); };
                foreach (Int16 value in (Int16[])values)
                {
                    Write(value);
                }
                return;
            }

            if (values is Int32[])
            {
                Write = delegate(object o) { writer.Write(Convert.ToInt32(((Int32)o & (Int32)this.ActualBitMask) * this.ActualScaleFactor + this.ActualOffset)); };
                foreach (Int32 value in (Int32[])values)
                {
                    Write(value);
                }
                return;
            }

            if (values is Int64[])
            {
                Write = delegate(object o) { writer.Write(Convert.ToInt64(((Int64)o & (Int64)this.ActualBitMask) * this.ActualScaleFactor + this.ActualOffset)); };
                foreach (Int64 value in (Int64[])values)
                {
                    Write(value);
                }
                return;
            }

            if (values is Single[])
            {
                Write = delegate(object o) { writer.Write(Convert.ToSingle(((Single)o) * this.ActualScaleFactor + this.ActualOffset)); };
                foreach (Single value in (Single[])values)
                {
                    Write(value);
                }
                return;
            }

            if (values is Double[])
            {
                Write = delegate(object o) { writer.Write(((Double)o) * this.ActualScaleFactor + this.ActualOffset); };
                foreach (Double value in (Double[])values)
                {
                    Write(value);
                }
                return;
            }

            if (values is Byte[])
            {
                Write = delegate(object o) { writer.Write(Convert.ToByte(((Byte)o & (Byte)this.ActualBitMask) * this.ActualScaleFactor + this.ActualOffset)); };
                foreach (Byte value in (Byte[])values)
                {
                    Write(value);
                }
                return;
            }

            if (values is UInt16[])
            {
                Write = delegate(object o) { writer.Write(Convert.ToUInt16(((UInt16)o & (UInt16)this.ActualBitMask) * this.ActualScaleFactor + this.ActualOffset)); };
                foreach (UInt16 value in (UInt16[])values)
                {
                    Write(value);
                }
                return;
            }

            if (values is UInt32[])
            {
                Write = delegate(object o) { writer.Write(Convert.ToUInt32(((UInt32)o & (UInt32)this.ActualBitMask) * this.ActualScaleFactor + this.ActualOffset)); };
                foreach (UInt32 value in (UInt32[])values)
                {
                    Write(value);
                }
                return;
            }

            if (values is UInt64[])
            {
                Write = delegate(object o) { writer.Write(Convert.ToUInt64(((UInt64)o & (UInt64)this.ActualBitMask) * this.ActualScaleFactor + this.ActualOffset)); };
                foreach (UInt64 value in (UInt64[])values)
                {
                    Write(value);
                }
                return;
            }
        }

        private void WriteDefaultArrayValue(Type t)
        {
            // GetElementType returns null for a type that is not an array, in which case no branch
            // matches and nothing is written.
            t = t.GetElementType();
            // The default does nothing, so an unlisted element type writes no bytes.
            WriteDelegate WriteMethod = delegate(object a) { return; };

            if (t == typeof(Boolean))
            {
                WriteMethod = delegate(object a){writer.Write(false);};
            }
            else if (t == typeof(SByte))
            {
                WriteMethod = delegate(object a) { writer.Write((SByte)0); };
            }
            else if (t == typeof(Int16))
            {
                WriteMethod = delegate(object a) { writer.Write((Int16)0); };
            }
            else if (t == typeof(Int32))
            {
                WriteMethod = delegate(object a) { writer.Write((Int32)0); };
            }
            else if (t == typeof(Int64))
            {
                WriteMethod = delegate(object a) { writer.Write((Int64)0); };
            }
            else if (t == typeof(Single))
            {
                WriteMethod = delegate(object a) { writer.Write((Single)0); };
            }
            else if (t == typeof(Double))
            {
                WriteMethod = delegate(object a) { writer.Write((Double)0); };
            }
            else if (t == typeof(Byte))
            {
                WriteMethod = delegate(object a) { writer.Write((Byte)0); };
            }
            else if (t == typeof(UInt16))
            {
                WriteMethod = delegate(object a) { writer.Write((UInt16)0); };
            }
            else if (t == typeof(UInt32))
            {
                WriteMethod = delegate(object a) { writer.Write((UInt32)0); };
            }
            else if (t == typeof(UInt64))
            {
                WriteMethod = delegate(object a) { writer.Write((UInt64)0); };
            }

            // Writes ActualArrayLength zeros, the array length taken from the acquisition in
            // SetActualScale, to fill one missing array record.
            for (int i = 0; i < ActualArrayLength; i++)
            {
                WriteMethod(null);
            }
        }

        /// <summary>
        /// Also removes the separate header file, which is created only when the header is excluded
        /// from the data file.
        /// </summary>
        protected override void DeleteFiles()
        {
            base.DeleteFiles();

            if (File.Exists(FilePath + "h"))
            {
                File.Delete(FilePath + "h");
            }
        }

        protected override void ValidatePath()
        {
            // ".svb" is the only extension accepted for the output path.
            ValidatePath(new string[] { ".svb" });
        }
    }
}
