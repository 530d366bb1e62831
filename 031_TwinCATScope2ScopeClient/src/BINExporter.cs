/*
 * Writes the acquired scope channels to a binary file, with a header describing each channel's
 * data block. Export builds one channel header per enabled channel, two for XY channels (X first,
 * then Y). It either reserves room for the header at the start of the file or later writes the
 * header to a second file at FilePath plus 'h'. ExportInternal then walks the channels in the same
 * order, binding each acquisition and recording where its block starts. DisplayEvent writes frame
 * values through write delegates chosen per channel, one fixed-size line per sample time, filling
 * gaps with zeros. Once every block has its start, size and sample count, the header is written.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using TwinCAT.Scope2.Communications;

namespace TwinCAT.Scope2.ScopeClient
{
    /// <summary>
    /// The fields below hold the state of the channel currently being exported, shared between the
    /// export methods, DisplayEvent and the write methods, so channels must be exported one after
    /// another.
    /// </summary>
    public class BINExporter : ScopeExporter
    {
        /// <summary>
        /// WriteValueToFile and WriteDefaultValueToFile hold the writers picked per channel;
        /// WriteDelegate wraps a single element write inside the array writers.
        /// </summary>
        private delegate void WriteValueToFile(object Value);
        private delegate void WriteDefaultValueToFile(Type t);
        private delegate void WriteDelegate(object value);

        /// <summary>
        /// When true, the data file starts at offset 0 and the header goes to a separate file named
        /// FilePath plus 'h'.
        /// </summary>
        private bool excludeHeader;
        /// <summary>
        /// Header flags, passed to every channel header and checked for XYScaling in
        /// SetActualScale.
        /// </summary>
        private HeaderKonfig header;
        /// <summary>
        /// When true, each line starts with a 4-byte UInt32 time, which is why line sizes add 4.
        /// </summary>
        private bool IncludeTimeLines;
        /// <summary>
        /// Scaling of the current channel, set by SetActualScale; the defaults change nothing:
        /// factor 1 and a mask that keeps all 64 bits.
        /// </summary>
        private double ActualScaleFactor = 1.0;
        private ulong ActualBitMask = 0xffffffffffffffff;
        private bool ActualScale;
        /// <summary>
        /// Element count of the current array channel; WriteDefaultArrayValue writes that many
        /// zeros per filler line.
        /// </summary>
        private int ActualArrayLength;
        private BinaryWriter writer;
        /// <summary>
        /// Built in Export; its channel headers get start, size and count during export, and the
        /// whole header is written only at the end.
        /// </summary>
        private Exporter.BinaryFileHeader fileheader;
        /// <summary>
        /// Time of the last written line relative to StartTime; each channel resets it to minus one
        /// sample time.
        /// </summary>
        private long lastExportTime;
        private double ActualOffset;
        /// <summary>
        /// Chosen per channel (scalar or array, scaled or raw), so DisplayEvent can call them
        /// without knowing which applies.
        /// </summary>
        private WriteDefaultValueToFile writeDefaultValueToFile;
        private WriteValueToFile writeValueToFile;       

        /// <summary>
        /// Only BINProperties are accepted; any other format properties throw ArgumentException.
        /// The time-lines flag is the inverse of ExcludeTimeLines.
        /// </summary>
        public BINExporter(ExportKonfiguration ExportKonfig, TcAdsScopeClient ActiveClient) : base(ExportKonfig, ActiveClient)
        {
            if (ExportKonfig.Format_Properties is BINProperties)
            {
                var prop = ExportKonfig.Format_Properties as BINProperties;
                excludeHeader = prop.ExcludeHeader;
                header = prop.Header;
                IncludeTimeLines = !prop.ExcludeTimeLines;
            }
            else
            {
                throw new ArgumentException("Invalid ExportKonfiguration", "ExportKonfig");
            }
        }

        public override bool Export()
        {
            try
            {
                // File.Create replaces any existing file at FilePath.
                ExportStream = File.Create(FilePath);
                // This order must match the order ExportInternal visits channels, because blocks
                // find their header by a running index; disabled channels are skipped in both
                // places.
                List<Exporter.BinaryChannelHeader> cheaders = new List<Exporter.BinaryChannelHeader>();
                foreach (var channel in Channels)
                {
                    if (!channel.Acquisition.Disabled)
                    {
                        // An XY channel yields two blocks, X from XAcquisition first and Y from
                        // its own Acquisition; the true flag marks the X header.
                        var xychannel = channel as IScopeXYChannel;
                        if (xychannel != null)
                        {
                            cheaders.Add(new Exporter.BinaryChannelHeader(channel.Name + " (X)",
                                xychannel.XAcquisition, channel.Style, true, header));
                            cheaders.Add(new Exporter.BinaryChannelHeader(channel.Name + " (Y)",
                                ((IScopeChannel)xychannel).Acquisition, channel.Style, false, header));
                        }
                        else
                        {
                            cheaders.Add(new Exporter.BinaryChannelHeader(channel.Name,
                                channel.Acquisition, channel.Style, false, header));
                        }
                    }
                }
                // The scope name and time range go in now; positions, sizes and sample counts are
                // filled in by the channel exports.
                fileheader = new Exporter.BinaryFileHeader(ScopeName, StartTime, EndTime, cheaders.ToArray());

                // Data is written before the header. With the header kept, the stream skips
                // HeaderSize bytes so the header can overwrite that space later; without it, data
                // starts at 0.
                if (excludeHeader)
                {
                    ExportStream.Seek(0, SeekOrigin.Begin);
                }
                else
                {
                    ExportStream.Seek(fileheader.HeaderSize, SeekOrigin.Begin);
                }
                writer = new BinaryWriter(ExportStream);
                // Only an OK result writes the header, since only then has every channel header
                // received its positions and sizes.
                if (StartExport() == System.Windows.Forms.DialogResult.OK)
                {
                    // Pushes pending writer output to the stream before the stream is closed or
                    // rewound for the header.
                    writer.Flush();
                    // With the header excluded, the data file is closed and the header goes to a
                    // fresh file at FilePath plus 'h', replacing any old one.
                    if (excludeHeader)
                    {
                        ExportStream.Close();
                        if (File.Exists(FilePath + "h"))
                        {
                            File.Delete(FilePath + "h");
                        }
                        ExportStream = File.Create(FilePath + "h");
                    }
                    else
                    {
                        // Rewinds so the header fills the space reserved at the start.
                        ExportStream.Seek(0, SeekOrigin.Begin);
                    }
                    fileheader.ToWriter(ExportStream);
                    Informationhandler(String.Format("Binary-Export to '{0}' succeeded.", FilePath));
                    return true;
                }
                else if (Canceled)
                {
                    // A cancel removes the partial files; any other outcome throws into the catch
                    // below, which also deletes the files and reports the error.
                    DeleteFiles();
                }
                else
                {
                    throw new ApplicationException(String.Format("Binary-Export to '{0}' failed: Enable tracing for more informations!", FilePath));
                }
                return false;
            }
            catch (Exception hhh)
            {
                DeleteFiles();
                Errorhandler(hhh);
                return false;
            }
            finally
            {
                // Closes whichever stream is current: the data file, or the header file when the
                // header is excluded.
                if (ExportStream != null)
                {
                    ExportStream.Close();
                }
            }
        }

        /// <summary>
        /// Visits every channel in header order; the export methods advance channelindex once per
        /// written block, keeping it aligned with fileheader.ChannelHeader. A false from a channel
        /// stops the run with Result false; an exception sets Cancel and is reported wrapped with
        /// the file path.
        /// </summary>
        protected override bool ExportInternal(BackgroundWorker worker, DoWorkEventArgs e)
        {
            try
            {
                int channelindex = 0;
                foreach (var channel in Channels)
                {
                    if (!ExportChannel(channel, ref channelindex))
                    {
                        e.Result = false;
                        return false;
                    }
                }
                return true;
            }
            catch (Exception exc)
            {
                e.Cancel = true;
                Errorhandler(new Exception(String.Format("Error on exporting data to '{0}'", FilePath), exc));
                return false;
            }
        }

        /// <summary>
        /// Picks the display group by channel kind, then exports the X block first for XY channels
        /// and after it the channel's own block, as array or scalar. A disabled channel writes
        /// nothing and leaves index unchanged. The group is removed in finally when dg is set, also
        /// on failure; exceptions are reported and passed on to ExportInternal.
        /// </summary>
        private bool ExportChannel(IScopeChannel channel, ref int index)
        {
            try
            {
                if (IsArrayChannel(channel))
                {
                    SetDisplayGroup(scopeDisplayModes.ARRAY);
                }
                else
                {
                    SetDisplayGroup(scopeDisplayModes.XT);
                }
                if (!channel.Acquisition.Disabled)
                {
                    // Must come before the Y export so the index follows the X-then-Y header order
                    // built in Export.
                    if (channel is IScopeXYChannel)
                    {
                        if (!Export_Channel((IScopeXYChannel)channel, ref index, ((IScopeXYChannel)channel).XAcquisition.FileHandle))
                        {
                            return false;
                        }
                    }
                    if (IsArrayChannel(channel))
                    {
                        return Export_ArrayChannel(channel, ref index);
                    }
                    else
                    {
                        return Export_Channel(channel, ref index, channel.Acquisition.FileHandle);
                    }
                }
                return true;
            }
            catch (Exception exc)
            {
                Errorhandler(exc);
                throw exc;
            }
            finally
            {
                if (dg != null)
                {
                    RemoveGroup();
                }
            }
        }

        /// <summary>
        /// Exports one scalar block from the acquisition behind FileHandle into the header at
        /// index. A handle other than the channel's own Acquisition handle means the X part of an
        /// XY channel, which selects X scaling.
        /// </summary>
        private bool Export_Channel(IScopeChannel channel, ref int index, int FileHandle)
        {
            SetActualScale(channel, channel.Acquisition.FileHandle != FileHandle);
            writeDefaultValueToFile = WriteDefaultValue;
            if (ActualScale)
            {
                writeValueToFile = WriteValueScaled;
            }
            else
            {
                writeValueToFile = WriteValue;
            }
            // The sample time is the grid step DisplayEvent uses to place lines and fillers.
            var sampletime = GetSampleTimeFromChannel(channel);
            // Starting one step before 0 lets a first sample at export time 0 pass DisplayEvent's
            // exact-step test.
            lastExportTime = -(long)sampletime;
            BindChannel(FileHandle);
            // Positions are absolute in the stream, including any reserved header space; each
            // block starts where the previous one ended.
            fileheader.ChannelHeader[index].DataStartPosition = ExportStream.Position;
            if (!OrderSamples(sampletime, channel is IScopeXYChannel ? 0.5f : 1.0f))
            {
                return false;
            }
            UnbindChannel(FileHandle);
            // DataSize is the byte count written since the block start; all lines have the same
            // size, so dividing gives the sample count.
            fileheader.ChannelHeader[index].DataSize = ExportStream.Position - fileheader.ChannelHeader[index].DataStartPosition;
            // Example: with time lines and an 8-byte value, linesize is 12, so a 1200-byte block
            // holds 100 samples.
            int linesize = IncludeTimeLines ? fileheader.ChannelHeader[index].VariableSize + 4 : fileheader.ChannelHeader[index].VariableSize;
            fileheader.ChannelHeader[index].SampleCount = fileheader.ChannelHeader[index].DataSize / linesize;
            index++;
            return true;
        }

        /// <summary>
        /// Array version of Export_Channel. Here the finally block records size and count, advances
        /// index and unbinds even when OrderArraySamples fails or throws, so the index stays
        /// aligned for later channels.
        /// </summary>
        private bool Export_ArrayChannel(IScopeChannel channel, ref int index)
        {
            try
            {
                // No isX argument: array channels use Y scaling, which also sets
                // ActualArrayLength.
                SetActualScale(channel);
                writeDefaultValueToFile = WriteDefaultArrayValue;
                if (ActualScale)
                {
                    writeValueToFile = WriteArrayValueScaled;
                }
                else
                {
                    writeValueToFile = WriteArrayValue;
                }
                var sampletime = GetSampleTimeFromChannel(channel);
                lastExportTime = -(long)sampletime;
                BindChannel(channel.Acquisition.FileHandle);
                fileheader.ChannelHeader[index].DataStartPosition = ExportStream.Position;
                return OrderArraySamples(sampletime, 1.0f);
            }
            finally
            {
                fileheader.ChannelHeader[index].DataSize = ExportStream.Position - fileheader.ChannelHeader[index].DataStartPosition;
                int linesize = IncludeTimeLines ? fileheader.ChannelHeader[index].VariableSize + 4 : fileheader.ChannelHeader[index].VariableSize;
                fileheader.ChannelHeader[index].SampleCount = fileheader.ChannelHeader[index].DataSize / linesize;
                index++;
                UnbindChannel(channel.Acquisition.FileHandle);
            }
        }

        /// <summary>
        /// With the XYScaling header flag, the unit's scale and offset are folded in: offset =
        /// ScaleFactor * UnitOffsetResult + Offset, and factor = ScaleFactor * UnitScaleResult.
        /// Example: ScaleFactor 0.5, UnitOffsetResult 10, Offset 3 and UnitScaleResult 2 give
        /// offset 8 and factor 1.0. Without the flag, the style's factor and offset are used as
        /// they are.
        /// </summary>
        private void SetActualScale(IScopeChannel channel, Boolean isX = false)
        {
            bool isscaled = header.HasFlag(HeaderKonfig.XYScaling);

            if (isX)
            {
                ActualOffset = isscaled ? channel.Style.XScaleFactor * channel.Style.XResultingUnit.UnitOffsetResult + channel.Style.XOffset : channel.Style.XOffset;
                ActualScaleFactor = isscaled ? channel.Style.XScaleFactor * channel.Style.XResultingUnit.UnitScaleResult : channel.Style.XScaleFactor;
                ActualBitMask = channel.Style.XBitMask;
            }
            else
            {
                ActualOffset = isscaled ? channel.Style.ScaleFactor * channel.Style.ResultingUnit.UnitOffsetResult + channel.Style.Offset : channel.Style.Offset;
                ActualScaleFactor = isscaled ? channel.Style.ScaleFactor * channel.Style.ResultingUnit.UnitScaleResult : channel.Style.ScaleFactor;
                ActualBitMask = channel.Style.BitMask;
                // Only the Y branch sets the array length; an X export keeps the previous value.
                ActualArrayLength = channel.Acquisition.ArrayLength;
            }
            // Scaled writers are used only when ScaleValues is on and something would change;
            // factor 1, offset 0 and a full mask fall back to the raw writers. In the example
            // above, offset 8 alone turns scaling on.
            ActualScale = ScaleValues && (ActualScaleFactor != 1.0 || ActualOffset != 0.0 || ActualBitMask != 0xffffffffffffffff);
        }

        /// <summary>
        /// Writes frame values so that lines fall on a regular grid of one sample time from
        /// StartTime. Failures set Error instead of throwing, and ReadyEvent is set in finally
        /// either way.
        /// </summary>
        protected override void DisplayEvent(object sender, DisplayFrameEventArgs e)
        {
            try
            {
                // Time-only refreshes carry no values to write.
                if (e.RefreshTimeOnly)
                {
                    return;
                }
                foreach (var frame in e.ChannelFrames)
                {
                    // The scope channel is kept in the frame channel's Tag; its sample time sets
                    // the grid step.
                    var channel = (IScopeChannel)frame.Channel.Tag;
                    var sampletime = GetSampleTimeFromChannel(channel);
                    for (int i = 0; i < frame.Values.Count; i++)
                    {
                        long exporttime = frame.Times[i] - StartTime;
                        // Exactly one step after the last line: write the sample and advance.
                        if (exporttime - lastExportTime == (long)sampletime)
                        {
                            lastExportTime = exporttime;
                            if (IncludeTimeLines)
                            {
                                // Time is written as a 4-byte UInt32 offset from StartTime,
                                // matching the +4 in the line size.
                                writer.Write((UInt32)exporttime);
                            }
                            writeValueToFile(frame.Values[i]);
                        }
                        else if (lastExportTime != exporttime)
                        {
                            // Reached when the time is neither the last line's time nor one step
                            // after it. A time equal to the last line writes nothing, so repeats
                            // are dropped. A time less than one step ahead, including one earlier
                            // than the last line, is skipped below.
                            if (lastExportTime + (long)sampletime < exporttime) // add default value
                            {
                                i--;
                                // The filler takes the slot one sample time after the last written
                                // one. So a gap is filled forwards, one slot per pass.
                                lastExportTime = lastExportTime + (long)sampletime;
                                if (IncludeTimeLines)
                                {
                                    writer.Write((UInt32)lastExportTime);
                                }
                                // The filler type comes from the frame's first value, so the
                                // filler line has the same size as a real one.
                                writeDefaultValueToFile(frame.Values[0].GetType());
                            }
                            else if (lastExportTime + (long)sampletime > exporttime) // redundant value
                            {
                                // The redundant value is skipped. The loop's own increment moves on
                                // to the next entry, which is examined as usual.
                                continue;
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                // The exception is not rethrown; Error records the failure and the handler reports
                // it.
                Error = true;
                Errorhandler(new Exception(String.Format("Writing data to binary file failed."), exc));
            }
            finally
            {
                ReadyEvent.Set();
            }
        }


        /// <summary>
        /// Integer values are masked with ActualBitMask cast to their own type, which in the
        /// default unchecked context keeps its low bits. The result is multiplied by the factor and
        /// shifted by the offset as double, then converted back. Convert rounds to the nearest
        /// integer, halves to even, and throws OverflowException if the result does not fit.
        /// Example for a Byte: 0x3C with mask 0x0F gives 12; factor 2 and offset 1 give 25.
        /// Booleans are written unscaled, and floating values skip the mask.
        /// </summary>
        private void WriteValueScaled(object value)
        {
            if (value is Boolean)
            {
                writer.Write((Boolean)value);
            }
            else if (value is SByte)
            {
                writer.Write(Convert.ToSByte((((SByte)value) & ((SByte)ActualBitMask)) * ActualScaleFactor + ActualOffset));
            }
            else if (value is Int16)
            {
                writer.Write(Convert.ToInt16((((Int16)value) & ((Int16)ActualBitMask)) * ActualScaleFactor + ActualOffset));
            }
            else if (value is Int32)
            {
                writer.Write(Convert.ToInt32((((Int32)value) & ((Int32)ActualBitMask)) * ActualScaleFactor + ActualOffset));
            }
            else if (value is Int64)
            {
                writer.Write(Convert.ToInt64((((Int64)value) & ((Int64)ActualBitMask)) * ActualScaleFactor + ActualOffset));
            }
            else if (value is Single)
            {
                writer.Write(Convert.ToSingle((Single)value * ActualScaleFactor + ActualOffset));
            }
            else if (value is Double)
            {
                writer.Write((Double)value * ActualScaleFactor + ActualOffset);
            }
            else if (value is Byte)
            {
                writer.Write(Convert.ToByte((((Byte)value) & ((Byte)ActualBitMask)) * ActualScaleFactor + ActualOffset));
            }
            else if (value is UInt16)
            {
                writer.Write(Convert.ToUInt16((((UInt16)value) & ((UInt16)ActualBitMask)) * ActualScaleFactor + ActualOffset));
            }
            else if (value is UInt32)
            {
                writer.Write(Convert.ToUInt32((((UInt32)value) & ((UInt32)ActualBitMask)) * ActualScaleFactor + ActualOffset));
            }
            else if (value is UInt64)
            {
                writer.Write(Convert.ToUInt64((((UInt64)value) & ((UInt64)ActualBitMask)) * ActualScaleFactor + ActualOffset));
            }
        }

        /// <summary>
        /// Writes the value in its own type and size, little-endian as BinaryWriter does; a Boolean
        /// takes one byte. A value of any other type writes nothing.
        /// </summary>
        private void WriteValue(object value)
        {
            if (value is Boolean)
            {
                writer.Write((Boolean)value);
            }
            else if (value is SByte)
            {
                writer.Write((SByte)value);
            }
            else if (value is Int16)
            {
                writer.Write((Int16)value);
            }
            else if (value is Int32)
            {
                writer.Write((Int32)value);
            }
            else if (value is Int64)
            {
                writer.Write((Int64)value);
            }
            else if (value is Double)
            {
                writer.Write((Double)value);
            }
            else if (value is Single)
            {
                writer.Write((Single)value);
            }
            else if (value is Byte)
            {
               writer.Write((Byte)value);
            }
            else if (value is UInt16)
            {
                writer.Write((UInt16)value);
            }
            else if (value is UInt32)
            {
                writer.Write((UInt32)value);
            }
            else if (value is UInt64)
            {
                writer.Write((UInt64)value);
            }
        }

        /// <summary>
        /// Writes a zero of the given type, so a filler line takes as many bytes as a real value of
        /// that type.
        /// </summary>
        private void WriteDefaultValue(Type t)
        {
            if (t == typeof(Boolean))
            {
                writer.Write(false);
            }
            else if (t == typeof(SByte))
            {
                writer.Write((SByte)0);
            }
            else if (t == typeof(Int16))
            {
                writer.Write((Int16)0);
            }
            else if (t == typeof(Int32))
            {
                // A plain 0 is an int literal, so this writes 4 bytes.
                writer.Write(0);
            }
            else if (t == typeof(Int64))
            {
                writer.Write((Int64)0);
            }
            else if (t == typeof(Single))
            {
                writer.Write((Single)0.0);
            }
            else if (t == typeof(Double))
            {
                writer.Write((Double)0.0);
            }
            else if (t == typeof(Byte))
            {
                writer.Write((Byte)0);
            }
            else if (t == typeof(UInt16))
            {
                writer.Write((UInt16)0);
            }
            else if (t == typeof(UInt32))
            {
                writer.Write((UInt32)0);
            }
            else if (t == typeof(UInt64))
            {
                writer.Write((UInt64)0);
            }
        }

        /// <summary>
        /// Writes every element in order and unscaled, so one line holds the whole array.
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
        /// Element-wise form of WriteValueScaled, with the same masking, rounding and overflow
        /// rules. Each element goes through a WriteDelegate as object, so it is boxed and then
        /// unboxed in the lambda. Boolean arrays are written unscaled.
        /// </summary>
        private void WriteArrayValueScaled(object values)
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
                WriteDelegate write = (value =>
                {
                    writer.Write(Convert.ToSByte((((SByte)value) & ((SByte)ActualBitMask)) * ActualScaleFactor + ActualOffset));
                }
                );
                foreach (SByte value in (SByte[])values)
                {
                    write(value);
                }
            }
            else if (values is Int16[])
            {
                WriteDelegate write = (value =>
                {
                    writer.Write(Convert.ToInt16((((Int16)value) & ((Int16)ActualBitMask)) * ActualScaleFactor + ActualOffset));
                }
               );
                foreach (Int16 value in (Int16[])values)
                {
                    write(value);
                }
            }
            else if (values is Int32[])
            {
                WriteDelegate write = (value =>
                {
                    writer.Write(Convert.ToInt32((((Int32)value) & ((Int32)ActualBitMask)) * ActualScaleFactor + ActualOffset));
                }
                );
                foreach (Int32 value in (Int32[])values)
                {
                    write(value);
                }
            }
            else if (values is Int64[])
            {
                WriteDelegate write = (value =>
                {
                    writer.Write(Convert.ToInt64((((Int64)value) & ((Int64)ActualBitMask)) * ActualScaleFactor + ActualOffset));
                }
                );
                foreach (Int64 value in (Int64[])values)
                {
                    write(value);
                }
            }
            else if (values is Single[])
            {
                WriteDelegate write = (value =>
                {
                    writer.Write(Convert.ToSingle((Single)value * ActualScaleFactor + ActualOffset));
                }
                );
                foreach (Single value in (Single[])values)
                {
                    write(value);
                }
            }
            else if (values is Double[])
            {
                WriteDelegate write = (value =>
                {
                    writer.Write((Double)value * ActualScaleFactor + ActualOffset);
                }
                );
                foreach (Double value in (Double[])values)
                {
                    write(value);
                }
            }
            else if (values is Byte[])
            {
                WriteDelegate write = (value =>
                {
                    writer.Write(Convert.ToByte((((Byte)value) & ((Byte)ActualBitMask)) * ActualScaleFactor + ActualOffset));
                }
               );
                foreach (Byte value in (Byte[])values)
                {
                    write(value);
                }
            }
            else if (values is UInt16[])
            {
                WriteDelegate write = (value =>
                 {
                     writer.Write(Convert.ToUInt16((((UInt16)value) & ((UInt16)ActualBitMask)) * ActualScaleFactor + ActualOffset));
                 }
                );
                foreach (UInt16 value in (UInt16[])values)
                {
                    write(value);
                }
            }
            else if (values is UInt32[])
            {
                WriteDelegate write = (value =>
                {
                    writer.Write(Convert.ToUInt32((((UInt32)value) & ((UInt32)ActualBitMask)) * ActualScaleFactor + ActualOffset));
                }
                );
                foreach (UInt32 value in (UInt32[])values)
                {
                    write(value);
                }
            }
            else if (values is UInt64[])
            {
                WriteDelegate write = (value =>
                {
                    writer.Write(Convert.ToUInt64((((UInt64)value) & ((UInt64)ActualBitMask)) * ActualScaleFactor + ActualOffset));
                }
                );
                foreach (UInt64 value in (UInt64[])values)
                {
                    write(value);
                }
            }
        }

        /// <summary>
        /// Takes the array type of the frame's first value and writes ActualArrayLength zeros of
        /// its element type. A type with no matching element type keeps the no-op writer, so
        /// nothing is written. Example: an Int16[] channel of length 5 writes 10 zero bytes.
        /// </summary>
        private void WriteDefaultArrayValue(Type t)
        {
            t = t.GetElementType();
            WriteDelegate write = (value =>
            {
                return;
            }
            );
            if(t == typeof(Boolean))
            {
                write = (value =>
                {
                    writer.Write(false);
                }
                );
            }
            else if (t == typeof(SByte))
            {
                write = (value =>
                {
                    writer.Write((SByte)0);
                }
                );
            }
            else if (t == typeof(Int16))
            {
                write = (value =>
                {
                    writer.Write((Int16)0);
                }
                );
            }
            else if (t == typeof(Int32))
            {
                write = (value =>
                {
                    writer.Write(0);
                }
                );
            }
            else if (t == typeof(Int64))
            {
                write = (value =>
                {
                 writer.Write((Int64)0);
                }
                );
            }
            else if (t == typeof(Single))
            {
                write = (value =>
                {
                    writer.Write((Single)0.0);
                }
                );
            }
            else if (t == typeof(Double))
            {
                write = (value =>
                {
                    writer.Write((Double)0.0);
                }
                );
            }
            else if (t == typeof(Byte))
            {
                write = (value =>
                {
                    writer.Write((Byte)0);
                }
                );
            }
            else if (t == typeof(UInt16))
            {
                write = (value =>
                {
                    writer.Write((UInt16)0);
                }
                );
            }
            else if (t == typeof(UInt32))
            {
                write = (value =>
                {
                    writer.Write((UInt32)0);
                }
                );
            }
            else if (t == typeof(UInt64))
            {
                write = (value =>
                {
                    writer.Write((UInt64)0);
                }
                );
            }
            // The count comes from SetActualScale, not from the frame, so every filler has the
            // configured element count.
            for (int i = 0; i < ActualArrayLength; i++)
            {
                write(null);
            }
        }

        /// <summary>
        /// Besides whatever the base class removes, also deletes the separate header file at
        /// FilePath plus 'h', used when the header is excluded.
        /// </summary>
        protected override void DeleteFiles()
        {
            base.DeleteFiles();
            if (File.Exists(FilePath + "h"))
            {
                File.Delete(FilePath + "h");
            }
        }
    }
}
