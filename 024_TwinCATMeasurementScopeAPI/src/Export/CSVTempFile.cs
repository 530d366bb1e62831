/*
 * Buffers one scope channel's exported samples in a temporary file that deletes itself, then
 * replays them line by line so they can be merged into a CSV export. Initialize opens the file and
 * reads the scaling for the Y data usage. WriteValues or WriteValuesAsync then append one line per
 * new sample, scaled if asked and, in extended mode, preceded by a time cell. After writing,
 * InitReading flushes the writer, rewinds the same stream and loads a one-line look-ahead. Each
 * ReadLine then returns the current line, repeated by the sampling multiplier when interpolating.
 * The GetProperty overloads build header rows whose cells line up with the data columns.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using TwinCAT.Measurement.Scope.API.Export;
using TwinCAT.Measurement.Scope.API.Helper;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.Tools;
using Logging;
using TwinCAT.Scope2.ScopeClient;
using System.Collections;

namespace TwinCAT.Measurement.Scope.API.Export
{
    internal class CSVTempFile : IDisposable
    {
        /// <summary>
        /// Maps this channel and a data usage to a client channel; FindClientChannel returns null
        /// when it is not set.
        /// </summary>
        protected DelFindClientChannel _FindClientChannel;
        /// <summary>
        /// The defaults mean no scaling: factor 1 and a mask that keeps every bit. InitializeScale
        /// replaces them only when ScaleValues is set.
        /// </summary>
        protected double YScaleFactor = 1;
        protected ulong YBitMask = ulong.MaxValue;
        protected FileStream stream;
        protected StreamWriter writer;
        protected StreamReader reader;
        protected NumberFormatInfo nfi;
        internal Channel channel;

        protected bool ScaleY;
        protected double YOffset;

        /// <summary>
        /// Timestamp of the newest written sample. TryWriteTime accepts only later ones, and zero
        /// means nothing has been written yet.
        /// </summary>
        protected long lastExportTime;
        /// <summary>
        /// Timestamp of the first written sample; InitReading uses it to work out how many leading
        /// repetitions to skip.
        /// </summary>
        protected long firstExportTime;
        protected char Seperator;
        /// <summary>
        /// Filler row returned after the file is used up and, in stair mode, for repeated slots.
        /// Its number of cells follows IsExtended.
        /// </summary>
        protected string emptyLine;
        protected long StartTime;
        protected long EndTime;
        protected bool ScaleValues;
        protected bool IncludeUnit;
        private int ChannelIndex;
        protected InterpolationMode Interpolation;
        protected ClientChannel YChannel;
        protected string DirectoryPath;
        private DataUsage[] dataUsages;

        private bool _Completed = false;
        private bool finished;
        private bool isExtended;
        /// <summary>
        /// Look-ahead line. Reading one line early lets ReadNewLine see the end of the file before
        /// the last data line is handed out.
        /// </summary>
        private string _NextLine;
        /// <summary>
        /// CurrentIndex counts how many more ReadLine calls return CurrentLine. shiftOffset holds
        /// the repetitions skipped at the start, which are given back at the end of the file.
        /// </summary>
        int CurrentIndex;
        string CurrentLine;
        int shiftOffset;
        /// <summary>
        /// Index of the sample being written. WaitForWriting reads it to see whether writing is
        /// still moving forward.
        /// </summary>
        protected int WriteIteration;

        private SamplingFactor _SamplingFactor = new SamplingFactor();
        [Browsable(false)]
        public bool Completed
        {
            get { return _Completed; }
            private set
            {
                if (value != _Completed)
                {
                    _Completed = value;
                }
            }
        }

        public bool Finished
        {
            get { return finished; }
            set
            {
                if (finished != value)
                {
                    finished = value;
                    OnFinishedChanged();
                }
            }
        }

        public event EventHandler FinishedChanged;

        protected internal virtual void OnFinishedChanged()
        {
            // The event is raised only when Finished becomes true, not when it is reset.
            if (Finished)
                FinishedChanged?.Invoke(this, EventArgs.Empty);
        }

        public bool IsExtended
        {
            get { return isExtended; }
            set
            {
                if (isExtended != value)
                {
                    isExtended = value;
                    OnIsExtendedChanged();
                }
            }
        }

        protected internal virtual void OnIsExtendedChanged()
        {
            // Non-extended rows hold only the value cell, so one blank is enough. Extended rows
            // also carry a time cell, hence blank, separator, blank.
            if (IsExtended)
                emptyLine = string.Format(" {0} ", Seperator);
            else
                emptyLine = " ";

        }

        private string NextLine
        {
            get { return _NextLine; }
            set
            {
                // A null value means the reader reached the end of the file. The file is marked
                // finished and the blank row is stored instead, so later reads return filler
                // rather than null.
                if (value == null)
                {
                    Finished = true;
                    _NextLine = emptyLine;
                }
                else
                    _NextLine = value;
            }
        }

        public SamplingFactor SamplingFactor
        {
            get { return _SamplingFactor; }
            set
            {
                if (_SamplingFactor != value)
                {
                    _SamplingFactor = value;
                    OnSamplingFactorChanged();
                }
            }
        }

        private void OnSamplingFactorChanged()
        {
            // When the sampling factors are equal no line needs repeating, so interpolation is
            // switched off.
            if (SamplingFactor.IsEqual)
                Interpolation = InterpolationMode.None;
        }

        internal DisplayGroup DisplayGroup { get; set; }

        /// <summary>
        /// Set by WriteValuesAsync as writing begins; created in Initialize.
        /// </summary>
        public AutoResetEvent ReadyEvent { get; private set; }

        public CSVTempFile()
        {
        }

        public virtual void Initialize(Channel channel, string DirectoryPath, int ChannelIndex, char Seperator, NumberFormatInfo nfi, bool ScaleValues, bool IncludeUnit,
            long StartTime, long EndTime, DelFindClientChannel FindClientChannel, InterpolationMode Interpolation, params DataUsage[] dataUsages)
        {
            this._FindClientChannel = FindClientChannel;
            this.channel = channel;
            this.Seperator = Seperator;
            this.nfi = nfi;
            this.ScaleValues = ScaleValues;
            this.IncludeUnit = IncludeUnit;
            this.StartTime = StartTime;
            // Without interpolation the upper time bound is lifted to long.MaxValue, so
            // TryWriteTime keeps every later sample.
            this.EndTime = Interpolation == InterpolationMode.None ? long.MaxValue : EndTime;
            this.DirectoryPath = DirectoryPath;
            this.ChannelIndex = ChannelIndex;
            this.Interpolation = Interpolation;
            this.dataUsages = dataUsages;
            Initialize();
        }

        protected virtual void Initialize()
        {
            // Scaling is read first. The Y client channel is then found through index 1 of the
            // usages.
            if (ScaleValues)
            {
                InitializeScale();
            }
            YChannel = FindClientChannel(DataUsageByIndex(1));

            var str = channel.Name.CleanFileName();
            // The file name joins the cleaned channel name with the channel index, so two channels
            // with the same name get different base names.
            var filePath = FileHelper.GetFreeFilePath(DirectoryPath, string.Format("{0}_{1}", str, ChannelIndex), ".tmp", 100);
            // With DeleteOnClose the temporary file disappears once Dispose closes the stream. The
            // same stream is later rewound for reading.
            stream = File.Create(filePath, 32 * 1024, FileOptions.DeleteOnClose);
            writer = new StreamWriter(stream);
            // The IsExtended setter runs its handler only on a change. emptyLine is therefore
            // built here; otherwise it would stay null while IsExtended is still false.
            OnIsExtendedChanged();

            ReadyEvent = new AutoResetEvent(false);
        }

        protected virtual void InitializeScale()
        {

            // First throws if the channel has no interpreter for the Y usage. With IncludeUnit,
            // the factor and offset that include the unit are used instead of the raw ones.
            var Y = channel.SubMember.OfType<AcquisitionInterpreter>().First(x => x.Usage == DataUsageByIndex(1));
            YScaleFactor = IncludeUnit ? Y.ScaleResult : Y.ScaleFactor;
            YOffset = IncludeUnit ? Y.OffsetResult : Y.Offset;
            YBitMask = Y.BitMask;
            // ScaleY is set only when scaling changes the value; factor 1, offset 0 and a full
            // mask leave it false, and values are written as they are.
            ScaleY = YScaleFactor != 1 || YOffset != 0 || YBitMask != ulong.MaxValue;
        }

        protected DataUsage DataUsageByIndex(int index)
        {
            // Indices past the end fall back to the last usage, so a single usage serves every
            // axis; with one entry, index 2 returns dataUsages[0]. An empty array makes the
            // fallback index -1, which throws.
            if (index < dataUsages.Length)
                return dataUsages[index];
            else
                return dataUsages[dataUsages.Length - 1];
        }

        protected virtual string ReplaceSeperator(string orgValue)
        {
            return ReplaceSeperator(Seperator, orgValue);
        }

        protected string ReplaceSeperator(char Seperator, string orgValue)
        {
            // Swaps the separator inside a cell for another character so header text cannot split
            // into extra columns; with ';' as separator, "a;b" becomes "a,b".
            switch (Seperator)
            {
                case '_': return orgValue.Replace(Seperator, '-');
                case ',': return orgValue.Replace(Seperator, '.');
                case ';':
                case '.': return orgValue.Replace(Seperator, ',');
                case ':': return orgValue.Replace(Seperator, ';');
                default: return orgValue.Replace(Seperator, '_');

            }
        }

        protected virtual string GetProperty(string Category, params object[] Values)
        {
            // In extended mode the first cell holds the category name, which sits above the time
            // column of the data rows.
            if (IsExtended)
                return string.Join(Seperator.ToString(), Concatonate(Category, Values).Select(x => ReplaceSeperator(x.ToString())));
            else
                return string.Join(Seperator.ToString(), Values.Select(x => ReplaceSeperator(x.ToString())));
        }

        protected IEnumerable<string> Concatonate(string value, IEnumerable<object> Values)
        {
            yield return value;
            foreach (var item in Values)
            {
                yield return item.ToString();
            }
        }

        protected string GetProperty(HeaderKonfig header, params AcquisitionInterpreter[] interpreters)
        {
            // Builds one cell per interpreter, so the X-Y variants get one header cell for each
            // axis.
            var vSymbolComment = new object[interpreters.Length];
            for (int i = 0; i < interpreters.Length; i++)
            {
                vSymbolComment[i] = GetPropertyValue(header, interpreters[i]);
            }
            return GetProperty(GetPropertyCategory(header), vSymbolComment);
        }

        public virtual string GetProperty(HeaderKonfig header)
        {
            // The name row uses the channel name instead of an interpreter property.
            if (header == HeaderKonfig.Name)
                return GetProperty("Name", channel.Name);
            var inter = channel.FirstOrDefault(x => x.Usage == DataUsageByIndex(1));
            return GetProperty(header, inter);
        }

        protected object GetPropertyValue(HeaderKonfig header, AcquisitionInterpreter inter)
        {
            switch (header)
            {
                case HeaderKonfig.SymbolComment:
                    return inter.Acquisition.Comment;
                case HeaderKonfig.DataType:
                    return inter.Acquisition.DataType;
                case HeaderKonfig.SampleTime:
                    // Dividing by 10000 gives the unit in the SampleTime[ms] category label; 10000
                    // becomes 1.
                    return inter.Acquisition.SampleTime / 10000.0;
                case HeaderKonfig.VariableSize:
                    return inter.Acquisition.VariableSize;
                case HeaderKonfig.SymbolBased:
                    return GetSymbolBased(inter.Acquisition);
                case HeaderKonfig.IndexGroup:
                    return GetIndexGroup(inter.Acquisition);
                case HeaderKonfig.IndexOffset:
                    return GetIndexOffset(inter.Acquisition);
                case HeaderKonfig.SymbolName:
                    return GetSymbolName(inter.Acquisition);
                case HeaderKonfig.NetID:
                    return inter.Acquisition.AmsNetId.ToString();
                case HeaderKonfig.Port:
                    return GetTargetPort(inter.Acquisition);
                case HeaderKonfig.Offset:
                    return inter.Offset;
                case HeaderKonfig.ScaleFactor:
                    return inter.ScaleFactor;
                case HeaderKonfig.BitMask:
                    // Written in hex; 255 becomes 0xff.
                    return string.Format("0x{0:x}", inter.BitMask);
                case HeaderKonfig.Unit:
                    return inter.ResultingUnit;
                case HeaderKonfig.UnitScaleFactor:
                    return inter.ResultingUnit.UnitScaleResult;
                case HeaderKonfig.UnitOffset:
                    return inter.ResultingUnit.UnitOffsetResult;
                default:
                    // An unknown header gives a blank cell, matching the blank category for the
                    // same case.
                    return " ";
            }
        }

        protected string GetPropertyCategory(HeaderKonfig header)
        {
            switch (header)
            {
                case HeaderKonfig.SymbolComment:
                    return "SymbolComment";
                case HeaderKonfig.DataType:
                    return "Data-Type";
                case HeaderKonfig.SampleTime:
                    return "SampleTime[ms]";
                case HeaderKonfig.VariableSize:
                    return "VariableSize";
                case HeaderKonfig.SymbolBased:
                    return "SymbolBased";
                case HeaderKonfig.IndexGroup:
                    return "IndexGroup";
                case HeaderKonfig.IndexOffset:
                    return "IndexOffset";
                case HeaderKonfig.SymbolName:
                    return "SymbolName";
                case HeaderKonfig.NetID:
                    return "NetID";
                case HeaderKonfig.Port:
                    return "Port";
                case HeaderKonfig.Offset:
                    return "Offset";
                case HeaderKonfig.ScaleFactor:
                    return "ScaleFactor";
                case HeaderKonfig.BitMask:
                    return "BitMask";
                case HeaderKonfig.Unit:
                    return "Unit";
                case HeaderKonfig.UnitScaleFactor:
                    return "Unit ScaleFactor";
                case HeaderKonfig.UnitOffset:
                    return "Unit Offset";
                default:
                    return " ";
            }
        }

        protected string GetSymbolName(Acquisition acq)
        {
            // Each acquisition kind keeps its symbol in a different member; a database acquisition
            // uses its column name. A null symbol gives an empty string, and so does a null or
            // unlisted acquisition.
            switch (acq)
            {
                case IotFileAcquisition iot:
                    return iot.SymbolName ?? "";
                
                case MqttAcquisition mqtt:
                    return mqtt.SymbolName ?? "";
                
                case OpcAcquisition opc:
                    return opc.SymbolName ?? "";
                
                case DbAcquisition db:
                    return db.Column ?? "";
                
                case AdsAcquisition ads:
                    return ads.SymbolName ?? "";
                
                default:
                    return string.Empty;
            }
        }

        protected object GetSymbolBased(Acquisition acq)
        {
            // Acquisitions that are not ADS give an empty string, so these ADS-only headers stay
            // blank for other sources. The cast to object lets the ?? operator choose between the
            // boxed value and the string.
            var adsAcq = acq as AdsAcquisition;
            return (object)adsAcq?.SymbolBased ?? "";
        }

        protected object GetIndexGroup(Acquisition acq)
        {
            var adsAcq = acq as AdsAcquisition;
            return (object)adsAcq?.IndexGroup ?? "";
        }

        protected object GetIndexOffset(Acquisition acq)
        {
            var adsAcq = acq as AdsAcquisition;
            return (object)adsAcq?.IndexOffset ?? "";
        }

        protected object GetTargetPort(Acquisition acq)
        {
            var adsAcq = acq as AdsAcquisition;
            return (object)adsAcq?.TargetPort ?? "";
        }

        public string ReadLine()
        {
            // A new line is fetched only after the current one has been handed out CurrentIndex
            // times.
            if (CurrentIndex <= 0)
                ReadNewLine();
            CurrentIndex--;
            var retVal = CurrentLine;
            // In stair mode only the first repetition carries the data; the other repetitions
            // return the blank row.
            if (Interpolation == InterpolationMode.Stair)
                CurrentLine = emptyLine;
            return retVal;
        }

        private void ReadNewLine()
        {
            // The look-ahead line becomes current before the next one is read.
            CurrentLine = NextLine;
            if (!Finished)
            {
                string line = _ReadLine();
                // At the end of the file the repetitions skipped at the start are given back once,
                // by returning the current line shiftOffset more times. The shift therefore moves
                // lines rather than dropping them. In stair mode blank rows follow.
                if (line == null && shiftOffset != 0)
                {
                    CurrentIndex = shiftOffset;
                    shiftOffset = 0;
                    if (Interpolation == InterpolationMode.Stair)
                        NextLine = emptyLine;
                    return;
                }
                else
                    NextLine = line;
            }
            // With interpolation each line repeats by the next multiplier taken from
            // SamplingFactor; without it every line is returned once.
            if (Interpolation != InterpolationMode.None)
                CurrentIndex = (int)SamplingFactor.PopMultiplyer();
            else
                CurrentIndex = 1;
        }

        public void InitReading(long StartTime)
        {
            // Flushing first makes buffered writes reach the stream before it is rewound and read.
            writer.Flush();
            InitReadStream();
            NextLine = _ReadLine();
            // Restarts the multiplier sequence so the first line gets the first multiplier.
            SamplingFactor.ResetMultiplyer();
            ReadNewLine();

            if(StartTime > firstExportTime)
            {
                // Turns the gap between the requested start and the first written sample into a
                // number of output slots. A gap of 30000 with sample time 10000 and factor 2 gives
                // 30000 / 5000 = 6.
                shiftOffset = (int)((StartTime - firstExportTime) / (channel.GetSampleTime() / SamplingFactor.Factor));
                // The shift is capped at one less than the first line's repetitions, so that line
                // is still returned at least once. A shift of 6 against 4 repetitions becomes 3,
                // leaving CurrentIndex at 1.
                if (shiftOffset >= CurrentIndex)// min 1 element must be available 
                    shiftOffset = CurrentIndex - 1;
                CurrentIndex -= shiftOffset;
            }
        }

        private void InitReadStream()
        {
            stream.Seek(0, SeekOrigin.Begin);
            // The reader wraps the same stream the writer filled.
            reader = new StreamReader(stream);
        }

        private string _ReadLine()
        {
            return reader.ReadLine();
        }

        protected void Write(long value)
        {
            writer.Write(value);
        }

        protected void Write(double value)
        {
            // The "R" format with the export's number format gives a value that reads back
            // exactly, using the chosen decimal character.
            Write(value.ToString("R", nfi));
        }

        protected void Write(float value)
        {
            Write(value.ToString("R", nfi));
        }

        protected void Write(string value)
        {
            writer.Write(value);
        }

        protected void Write(char value)
        {
            writer.Write(value);
        }

        protected void WriteLine()
        {
            writer.WriteLine();
        }

        private bool IsWriting;

        protected virtual void WriteTime(long TimeStamp)
        {
            // A start time of zero writes the raw timestamp. Otherwise the time since StartTime,
            // divided by 10000, is written.
            if (StartTime == 0)
                Write(TimeStamp);
            else
                Write(ToDoubleTimestamp(TimeStamp));
            Write(Seperator);
        }

        protected virtual void WriteValue(object value, double sf, double off, ulong bm)
        {
            double reslutValue = 0d;
            // Integers are masked with the bit mask cast to their own type, then multiplied by the
            // factor and offset added. A short 0x1234 with mask 0xFF gives 0x34 = 52; with factor
            // 0.5 and offset 1 the cell is 27. Booleans give offset plus factor when true.
            // Floating values skip the mask, and any other type writes 0.
            if (value is bool)
                reslutValue = off + (((bool)value) ? sf : 0d);
            else if (value is sbyte)
                reslutValue = (((sbyte)value) & (sbyte)bm) * sf + off;
            else if (value is short)
                reslutValue = (((short)value) & (short)bm) * sf + off;
            else if (value is int)
                reslutValue = (((int)value) & (int)bm) * sf + off;
            else if (value is long)
                reslutValue = (((long)value) & (long)bm) * sf + off;
            else if (value is float)
                reslutValue = (((float)value)) * sf + off;
            else if (value is double)
                reslutValue = (((double)value)) * sf + off;
            else if (value is byte)
                reslutValue = (((byte)value) & (byte)bm) * sf + off;
            else if (value is ushort)
                reslutValue = (((ushort)value) & (ushort)bm) * sf + off;
            else if (value is uint)
                reslutValue = (((uint)value) & (uint)bm) * sf + off;
            else if (value is ulong)
                reslutValue = ((ulong)value & bm) * sf + off;
            Write(reslutValue);
        }

        protected virtual void WriteValue(object value)
        {
            // Unscaled output: booleans as 1 or 0, floating values in "R" form, anything else
            // through ToString.
            if (value is bool)
            {
                if ((bool)value)
                    Write('1');
                else
                    Write('0');
            }
            else if (value is float)
                Write((float)value);
            else if (value is double)
                Write((double)value);
            else
                Write(value.ToString());
        }

        protected virtual void WriteScaleValue(object value, bool Scale, double ScaleFactor, double Offset, ulong BitMask)
        {
            if (Scale)
                WriteValue(value, ScaleFactor, Offset, BitMask);
            else
                WriteValue(value);
        }

        protected bool TryWriteTime(long TimeStamp)
        {
            // Only strictly newer samples up to EndTime are written, so samples repeated across
            // frames or arriving out of order are dropped. After 500, timestamps 480 and 500 are
            // both skipped.
            if (lastExportTime < TimeStamp && EndTime >= TimeStamp)
            {
                // A last time of zero means this is the first accepted sample.
                if (lastExportTime == 0)
                    firstExportTime = TimeStamp;

                lastExportTime = TimeStamp;

                // The time cell is written only in extended mode; otherwise rows hold values only.
                if (IsExtended)
                    WriteTime(TimeStamp);
                return true;
            }
            return false;
        }

        protected virtual ClientChannel FindClientChannel(DataUsage usage)
        {
            if (_FindClientChannel != null)
            {
                return _FindClientChannel(channel, usage);
            }
            else
                return null;
        }

        protected double ToDoubleTimestamp(long TimeStamp)
        {
            // A StartTime of 1000000 and a timestamp of 1025000 give 2.5.
            return (TimeStamp - StartTime) / 10000.0;
        }

        public virtual void WriteValues(DisplayFrameEventArgs.ChannelFrame frame)
        {
            // The indexer picks this channel's samples out of the frame; Times and Values share
            // the same index.
            SingleChannelFrame Y = frame[YChannel];

            WriteIteration = 0;
            while (WriteIteration < Y.Values.Count)
            {
                if (TryWriteTime(Y.Times[WriteIteration]))
                {
                    WriteScaleValue(Y.Values[WriteIteration], ScaleY, YScaleFactor, YOffset, YBitMask);
                    WriteLine();
                }
                WriteIteration++;
            }
        }

        public void WriteValuesAsync(DisplayFrameEventArgs.ChannelFrame frame)
        {
            // ReadyEvent is set before writing starts, so a waiting thread is released when the
            // write begins, not when it ends.
            ReadyEvent.Set();
            try
            {
                IsWriting = true;
                WriteValues(frame);
            }
            finally
            {
                // finally clears the flag even if writing throws, so WaitForWriting stops waiting.
                IsWriting = false;
            }
        }

        public void WaitForWriting()
        {
            // Checks every 10 ms for up to 50 rounds in each pass. If WriteIteration moved during
            // a pass it keeps waiting; otherwise it returns, even if writing is still running.
            int lastWriteIteration;
            do
            {
                lastWriteIteration = WriteIteration;
                for (int i = 0; i < 50; i++)
                {
                    if (!IsWriting)
                        return;
                    else
                        Thread.Sleep(10);
                }
            } while (lastWriteIteration != WriteIteration);
        }

        public void Dispose()
        {
            // The writer and reader wrap the same stream, which is disposed last.
            writer?.Dispose();
            reader?.Dispose();
            stream?.Dispose();
        }
        protected void ErrorHandler(Exception ex)
        {
            // Logs only the exception message as an error entry.
            LoggingManager.LogLine(new ScopeLog(ex.Message, Severity.Error, null, "Scope View", null, this, null));
        }

    }
}
