/*
 * Buffers one scope channel's samples in a temporary CSV file and later reads them back line by
 * line for a combined export. Producers call WriteValuesAsync, which queues a batch under
 * WriteEventMutex and signals WriteEvent. A background thread started by the constructor dequeues
 * each batch and formats it through WriteValues and the WriteValue overloads onto the
 * StreamWriter. After writing, InitReading flushes and rewinds the shared FileStream, and ReadLine
 * hands out one row per call, falling back to a filler line and raising FinishedChanged once the
 * data runs out. IsExtended adds a time column to rows and category labels to header cells.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.Tools;

namespace TwinCAT.Scope2.ScopeClient.Exporter
{
    class CSVTempFile : IDisposable
    {
        /// <summary>
        /// Tries Name+Extension, then Name_1, Name_2 and so on up to Name_Trys, and throws
        /// InvalidOperationException if all of them exist. Example: when "Ch_0.tmp" exists,
        /// "Ch_0_1.tmp" is returned.
        /// </summary>
        private string GetFreeFilePath(string DirectoryPath, string Name, string Extension, int Trys = 100)
        {
            string path = Path.Combine(DirectoryPath, Name + Extension);

            int i = 0;
            while (File.Exists(path) && i < Trys)
                path = Path.Combine(DirectoryPath, string.Format("{0}_{1}{2}", Name, ++i, Extension));

            if (File.Exists(path))
                throw new InvalidOperationException(string.Format("Could not find free FilePath for this Combination of Path and Name Counter exceed Maximum of {0}", Trys));

            return path;
        }
        protected FileStream stream;
        protected StreamWriter writer;
        protected StreamReader reader;
        protected NumberFormatInfo nfi;

        protected IScopeChannel channel;

        /// <summary>
        /// ScaleY selects the double-based WriteValue overload. The three values below start as the
        /// identity: factor 1, offset 0 and all mask bits set.
        /// </summary>
        protected bool ScaleY = false;
        protected double YScaleFactor = 1;
        protected double YOffset;
        protected ulong YBitMask = 0xffffffffffffffff;

        /// <summary>
        /// Time of the last row written, in ms from StartTime; WriteValue drops samples that are
        /// not later than this.
        /// </summary>
        protected double lastExportTime = 0;
        protected char Seperator;
        /// <summary>
        /// Returned by ReadLine after this file runs out, so a combined row keeps its column count.
        /// OnIsExtendedChanged rebuilds it.
        /// </summary>
        protected string emptyLine;
        protected long StartTime;

        public CSVTempFile(IScopeChannel channel, string DirectoryPath, int count, char Seperator, NumberFormatInfo nfi, bool ScaleValues, bool IncludeUnit, long StartTime)
        {
            if (ScaleValues)
            {
                // With IncludeUnit the unit conversion is applied first and the style second:
                // factor = unitScale·scale and offset = scale·unitOffset + offset. Example: scale
                // 2, offset 1, unit scale 10, unit offset 3 give 20 and 7, so a raw 1 becomes 27.
                YScaleFactor = IncludeUnit ? channel.Style.ResultingUnit.UnitScaleResult * channel.Style.ScaleFactor : channel.Style.ScaleFactor;
                YOffset = IncludeUnit ? channel.Style.ScaleFactor * channel.Style.ResultingUnit.UnitOffsetResult + channel.Style.Offset : channel.Style.Offset;
                YBitMask = channel.Style.BitMask;

                // Identity scaling leaves ScaleY false, so unscaled integers keep their integer
                // text instead of passing through double.
                ScaleY = (YScaleFactor != 1) || (YOffset != 0) || (YBitMask != 0xffffffffffffffff);
            }

            this.channel = channel;
            this.Seperator = Seperator;
            this.nfi = nfi;
            var s = CeanFileName.CleanFileName(channel.Name);
            var path = GetFreeFilePath(DirectoryPath, string.Format("{0}_{1}", s, count), ".tmp");
            // DeleteOnClose removes the file when the stream is disposed, so the data exists only
            // until Dispose.
            stream = File.Create(path, 1000, FileOptions.Asynchronous | FileOptions.DeleteOnClose);
            writer = new StreamWriter(stream);
            // Called here so emptyLine is set before any reading.
            OnIsExtendedChanged();

            this.StartTime = StartTime;

            // The thread starts only after the stream, writer and StartTime are in place.
            InitThread();
        }

        #region Threading

        private Thread FileWriteThread;
        private Queue<ExportBufferObject> WriteBuffer;
        private Mutex WriteEventMutex;
        private AutoResetEvent WriteEvent;
        private ManualResetEvent StopEvent;

        /// <summary>
        /// Set by the finally block in FileWrite whenever the thread leaves it, whether by stopping
        /// or by an escaping exception.
        /// </summary>
        private bool _Completed;
        public bool Completed
        {
            get => _Completed;
            private set
            {
                if (value != _Completed)
                    _Completed = value;
            }
        }

        private void InitThread()
        {
            ReadyEvent = new AutoResetEvent(false);
            WriteBuffer = new Queue<ExportBufferObject>();
            WriteEventMutex = new Mutex();
            WriteEvent = new AutoResetEvent(false);
            StopEvent = new ManualResetEvent(false);

            FileWriteThread = new Thread(this.FileWrite);
            // A background thread does not keep the process alive if Dispose is never called.
            FileWriteThread.IsBackground = true;
            FileWriteThread.Start();
        }

        private void FileWrite(object none)
        {
            try
            {
                WaitHandle[] waitable = new WaitHandle[] { WriteEvent, StopEvent };
                // WaitAny returns 0 or 1 for a signal and WaitTimeout (258) after 1000 ms, which
                // fails the < 2 test, so the queue is drained only after a signal. StopEvent stays
                // set, so after Stop the loop ends at the next isAlive check.
                while (isAlive)
                    if (WaitHandle.WaitAny(waitable, 1000) < 2)
                        while (WriteBuffer.Count > 0)
                        {
                            WriteEventMutex.WaitOne();

                            // After Stop, batches still in the queue are abandoned rather than
                            // written.
                            if (!isAlive)
                            {
                                WriteEventMutex.ReleaseMutex();
                                return;     //Stop immediately without Flush
                            }
                            bool released = false;
                            try
                            {
                                if (WriteBuffer.Count > 0)
                                {
                                    // The mutex is released right after Dequeue, so producers can
                                    // queue new batches while this one is formatted and written to
                                    // disk.
                                    var st = WriteBuffer.Dequeue();
                                    WriteEventMutex.ReleaseMutex();
                                    released = true;

                                    WriteValues(st.Times, st.xValues, st.yValues);
                                }
                            }
                            catch (Exception ex)
                            {
                                // Releases only if the failure came before the release above,
                                // because releasing a mutex that is not held throws. The error is
                                // logged and the loop moves on to the next batch.
                                if (!released)
                                    WriteEventMutex.ReleaseMutex();
                                ErrorHandler(ex);
                            }
                        }
            }
            finally
            {
                Completed = true;
            }
        }

        private bool isAlive = true;
        /// <summary>
        /// Only signals the thread, which may still be writing a batch. Dispose joins it before
        /// closing the stream.
        /// </summary>
        public void Stop()
        {
            isAlive = false;
            StopEvent.Set();
        }

        #endregion Threading

        #region public Property

        public bool Finished
        {
            get => finished;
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
            // Raised only on the change to true, not when Finished goes back to false.
            if (Finished)
                FinishedChanged?.Invoke(this, EventArgs.Empty);
        }

        public bool IsExtended
        {
            get => isExtended;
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
            // Extended filler has a blank time cell and a blank value cell; otherwise it is one
            // blank cell.
            if (IsExtended)
                emptyLine = string.Format(" {0} ", Seperator);
            else
                emptyLine = " ";
        }

        internal DisplayGroup DisplayGroup { get; set; }
        public AutoResetEvent ReadyEvent { get; private set; }

        private bool finished;
        private bool isExtended;

        protected virtual string GetProperty(string Category, object YValue)
        {
            // Extended header cells put a category label before the value, so headers line up with
            // the time column that data rows get.
            if (IsExtended)
                return string.Format("{0}{1}{2}", Category, Seperator, YValue);
            return string.Format("{0}", YValue);
        }
        public virtual string GetProperty(HeaderKonfig header)
        {
            switch (header)
            {
                case HeaderKonfig.Name:
                    {
                        return GetProperty("Name", channel.Name);
                    }
                case HeaderKonfig.SymbolComment:
                    {
                        return GetProperty("SymbolComment", channel.Acquisition.SymbolComment);
                    }
                case HeaderKonfig.DataType:
                    {
                        return GetProperty("Data-Type", channel.Acquisition.DataType);
                    }
                case HeaderKonfig.SampleTime:
                    {
                        // Divided by 10000 for the [ms] column, so a SampleTime of 20000 is
                        // written as 2.
                        double st = channel.Acquisition.SampleTime / 10000.0;
                        return GetProperty("SampleTime[ms]", st);
                    }
                case HeaderKonfig.VariableSize:
                    {
                        return GetProperty("VariableSize", channel.Acquisition.VariableSize);
                    }
                case HeaderKonfig.SymbolBased:
                    {
                        return GetProperty("SymbolBased", channel.Acquisition.IsSymbolBased);
                    }
                case HeaderKonfig.IndexGroup:
                    {
                        return GetProperty("IndexGroup", channel.Acquisition.IndexGroup);
                    }
                case HeaderKonfig.IndexOffset:
                    {
                        return GetProperty("IndexOffset", channel.Acquisition.IndexOffset);
                    }
                case HeaderKonfig.SymbolName:
                    {
                        return GetProperty("SymbolName", channel.Acquisition.SymbolName);
                    }
                case HeaderKonfig.NetID:
                    {
                        return GetProperty("NetID", channel.Acquisition.AmsNetIdString);
                    }
                case HeaderKonfig.Port:
                    {
                        return GetProperty("Port", channel.Acquisition.TargetPort);
                    }
                case HeaderKonfig.Offset:
                    {
                        return GetProperty("Offset", channel.Style.Offset);
                    }
                case HeaderKonfig.ScaleFactor:
                    {
                        return GetProperty("ScaleFactor", channel.Style.ScaleFactor);
                    }
                case HeaderKonfig.BitMask:
                    {
                        // Lowercase hex with a 0x prefix; a mask of 255 gives "0xff".
                        var cs = string.Format("0x{0:x}", channel.Style.BitMask);
                        return GetProperty("BitMask", cs);
                    }
                case HeaderKonfig.Unit:
                    {
                        return GetProperty("Unit", channel.Style.ResultingUnit);
                    }
                case HeaderKonfig.UnitScaleFactor:
                    {
                        return GetProperty("Unit ScaleFactor", channel.Style.ResultingUnit.UnitScaleResult);
                    }
                case HeaderKonfig.UnitOffset:
                    {
                        return GetProperty("Unit Offset", channel.Style.ResultingUnit.UnitOffsetResult);
                    }
                default:
                    {
                        // Header kinds not listed give blank cells of the same width.
                        return GetProperty(" ", " ");
                    }
            }
        }

        #region read pendant

        string _line;
        string NextLine
        {
            get => _line;
            set
            {
                // Both null (end of stream) and an empty line end reading: Finished is set and the
                // filler replaces the line.
                if (string.IsNullOrEmpty(value))
                {
                    Finished = true;
                    _line = emptyLine;
                }
                else
                    _line = value;
            }
        }

        /// <summary>
        /// Returns the line read ahead and reads the next one, so Finished turns true on the call
        /// that returns the last real row. Example: with rows "a" and "b", the second call returns
        /// "b" and sets Finished, and later calls return emptyLine.
        /// </summary>
        public string ReadLine()
        {
            var line = NextLine;
            if (!Finished)
                NextLine = reader.ReadLine();
            return line;
        }

        public void InitReading()
        {
            // Flushing first makes buffered text reach the stream before it is rewound. The reader
            // then reads the same stream from its start.
            writer.Flush();
            stream.Seek(0, SeekOrigin.Begin);
            reader = new StreamReader(stream);
            NextLine = reader.ReadLine();
            if (NextLine == null)
                Finished = true;
        }

        #endregion read pendant

        #endregion public Property

        protected virtual void WriteTime(double TimeStamp)
        {
            // Round-trip "R" keeps full double precision, and nfi fixes the decimal separator.
            writer.Write(TimeStamp.ToString("R", nfi));
            writer.Write(Seperator);
        }

        protected virtual void WriteValue(object value, double sf, double off, ulong bm)
        {
            // Integers are masked with bm cut to their own width, then v = masked·sf + off. Float
            // and double skip the mask, and bool gives off or off+sf. Any other type writes 0.
            // Example: UInt16 0xABCD, bm 0xFF, sf 2, off 0 gives 0xCD = 205, then 410.
            double v = 0;
            if (value is bool)
                v = off + (((bool)value) ? sf : 0);
            else if (value is sbyte)
                v = (((sbyte)value & (sbyte)bm) * sf) + off;
            else if (value is Int16)
                v = (((Int16)value & (Int16)bm) * sf) + off;
            else if (value is Int32)
                v = (((Int32)value & (Int32)bm) * sf) + off;
            else if (value is Int64)
                v = (((Int64)value & (Int64)bm) * sf) + off;
            else if (value is float)
                v = ((float)value * sf) + off;
            else if (value is double)
                v = ((double)value * sf) + off;
            else if (value is byte)
                v = (((byte)value & (byte)bm) * sf) + off;
            else if (value is UInt16)
                v = (((UInt16)value & (UInt16)bm) * sf) + off;
            else if (value is UInt32)
                v = (((UInt32)value & (UInt32)bm) * sf) + off;
            else if (value is UInt64)
                v = (((UInt64)value & bm) * sf) + off;
            writer.Write(v.ToString("R", nfi));
        }
        protected virtual void WriteValue(object value)
        {
            // bool becomes 1 or 0 and floats use round-trip with nfi; anything else uses ToString,
            // which throws on a null value.
            if (value is bool)
                if ((bool)value)
                    writer.Write("1");
                else
                    writer.Write("0");
            else if (value is float)
                writer.Write(((float)value).ToString("R", nfi));
            else if (value is double)
                writer.Write(((double)value).ToString("R", nfi));
            else
                writer.Write(value.ToString());
        }
        protected virtual void WriteValue(double TimeStamp, object xvalue, object yvalue)
        {
            // Keeps written times strictly increasing: a sample at or before lastExportTime is
            // dropped. Example: after 5.0, samples at 5.0 and 4.9 are skipped. While
            // lastExportTime is still 0, every sample passes, including ones at 0 or below.
            if ((lastExportTime < TimeStamp) || (lastExportTime == 0))
            {
                lastExportTime = TimeStamp;

                if (IsExtended)
                    WriteTime(TimeStamp);

                if (ScaleY)
                    WriteValue(yvalue, YScaleFactor, YOffset, YBitMask);
                else
                    WriteValue(yvalue);

                writer.WriteLine();
            }
        }

        public virtual void WriteValues(List<long> Times, List<object> xValues, List<object> yValues)
        {
            for (int i = 0; i < yValues.Count; i++)
            {
                // Subtracting StartTime and dividing by 10000 uses the same ms scaling as
                // SampleTime: 150000 − 100000 gives 5.0. Times needs at least as many entries as
                // yValues, and xValues is unused here.
                double timestamp = (Times[i] - StartTime) / 10000.0;
                WriteValue(timestamp, null, yValues[i]);
            }
        }
        public void WriteValuesAsync(List<long> Times, List<object> xValues, List<object> yValues)
        {
            // Throws once Stop has run. The lists are queued by reference and formatted later on
            // the writer thread, so changes the caller makes before then end up in the file.
            // ReadyEvent is set for whoever waits for new data.
            if (!isAlive) throw new Exception("Temp file allready finished.");
            WriteEventMutex.WaitOne();
            WriteBuffer.Enqueue(new ExportBufferObject(Times, xValues, yValues));
            WriteEventMutex.ReleaseMutex();
            WriteEvent.Set();
            ReadyEvent.Set();
        }

        public virtual void WriteLine()
        {
            // Writes straight to the writer on the caller's thread, not through the queue.
            writer.WriteLine();
        }

        /// <summary>
        /// Stops the writer thread and waits for it before closing the stream, and closing
        /// the stream deletes the temp file.
        /// </summary>
        public void Dispose()
        {
            if (isAlive)
                Stop();
            FileWriteThread?.Join();
            writer?.Dispose();
            reader?.Dispose();
            stream?.Dispose();
            WriteEventMutex?.Dispose();
            WriteEvent?.Dispose();
            StopEvent?.Dispose();
        }

        internal bool GetWriteBufferCount(out int i)
        {
            bool locked = false;
            try
            {
                i = 0;
                // Waits at most 500 ms for the queue lock. On timeout it returns false and i stays
                // 0.
                if (WriteEventMutex.WaitOne(500))
                {
                    locked = true;
                    i = WriteBuffer.Count;
                    return true;
                }
                else
                    return false;
            }
            finally
            {
                if (locked)
                    WriteEventMutex.ReleaseMutex();
            }
        }

        protected void ErrorHandler(Exception ex)
        {
            // Only the exception message is logged, with Error severity.
            Logging.LoggingManager.LogLine(new ClientLog(ex.Message, Logging.Severity.Error, null, "Scope Client", null, this));
        }
    }
}
