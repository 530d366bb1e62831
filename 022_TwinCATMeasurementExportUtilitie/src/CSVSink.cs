/*
 * Exports measurement rows from an ISource into a delimited text file. The separator, decimal
 * mark, time format and interpolation all come from the configuration. Init opens the file and
 * writes the global properties. InitChannels writes one header line per channel property name and
 * records the selected channels. WriteData pulls the rows, writes one line per row with a
 * timestamp or row index first, reports a percentage through ProgressChanged, then closes the
 * file, deleting it when cancelled. The calls must come in that order because all of them share
 * the StreamWriter that Init creates and WriteData discards.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace TwinCAT.Measurement.Export.Utilities
{
    public class CSVSink : ISink, IDisposable
    {
        /// <summary>
        /// Buffer size in bytes for the FileStream opened by InitFileStream.
        /// </summary>
        private const int FileBufferSize = 32768;

        private readonly string Path;
        private readonly char Seperator;
        private readonly CSVSinkConfiguration.TimeStampFormat TimeFormat;
        /// <summary>
        /// Only the decimal separator is customised; WriteValue applies it to float and double
        /// values, while timestamps are written with the writer's default formatting.
        /// </summary>
        private readonly NumberFormatInfo nfi;
        private readonly InterpolationMode interpolation;

        private Stream Stream;
        private StreamWriter Writer;
        private IChannel[] Channels;
        /// <summary>
        /// Set by InitChannels when a selected channel's sample time differs from the first one;
        /// with InterpolationMode.None it makes WriteAllValues drop trailing empty cells.
        /// </summary>
        private bool differentSampleTime = false;
        private double _Progress;

        public CSVSink(CSVSinkConfiguration Configuration)
        {
            Path = Configuration.DestinationPath;
            Seperator = Configuration.Seperator;
            TimeFormat = Configuration.TimeFormat;
            nfi = new NumberFormatInfo() { NumberDecimalSeparator = Configuration.DecimalMark };
            interpolation = Configuration.Interpolation;
        }

        public bool CanPull
        {
            get { return true; }
        }

        public bool CanPush
        {
            get { return false; }
        }

        public int CanHandleColumn
        {
            get { return 0; }
        }

        public int CanHandleRow
        {
            get { return 1; }
        }

        public int RowCount
        {
            get { return 1; }
        }

        public event EventHandler ProgressChanged;

        public double Progress
        {
            get { return _Progress; }
            // The event fires only on an actual change, so rows with equal percentages raise it
            // once.
            private set
            {
                if (value != _Progress)
                {
                    _Progress = value;
                    ProgressChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// An existing file at Path is removed first; FileShare.Read lets others read the file
        /// while it is written, and Encoding.UTF8 makes the writer emit a byte order mark.
        /// </summary>
        private void InitFileStream()
        {
            if (File.Exists(Path))
            {
                File.Delete(Path);
            }
            Stream = new FileStream(Path, FileMode.Create, FileAccess.ReadWrite, FileShare.Read, FileBufferSize);
            Writer = new StreamWriter(Stream, Encoding.UTF8);
        }

        /// <summary>
        /// Returns true only when a stream was open, which RemoveFileStream uses to decide whether
        /// there is a file to delete; both fields are nulled, so a second call does nothing.
        /// </summary>
        private bool CloseFileStream()
        {
            bool disposed = false;
            if (Writer != null)
            {
                Writer.Close();
                Writer.Dispose();
                Writer = null;
            }
            if (Stream != null)
            {
                Stream.Close();
                Stream.Dispose();
                Stream = null;
                disposed = true;
            }
            return disposed;
        }

        private void RemoveFileStream()
        {
            if (CloseFileStream())
            {
                File.Delete(Path);
            }
        }

        private int GetExpectedSamples(long StartTime, long EndTime)
        {
            // Uses the first channel's sample time, so InitChannels must have stored at least one
            // channel.
            return GetExpectedSamples(StartTime, EndTime, Channels[0].SampleTime);
        }

        /// <summary>
        /// Span times 100 divided by the sample time, plus one for the first sample: a span of 1000
        /// with SampleTime 10000 gives 100000 / 10000 + 1 = 11.
        /// </summary>
        private int GetExpectedSamples(long StartTime, long EndTime, ulong SampleTime)
        {
            long value = EndTime - StartTime;
            return (int)((ulong)(value * 100L) / SampleTime) + 1;
        }

        /// <summary>
        /// Position inside the range in percent: start 0, end 200, current 50 gives 25.
        /// </summary>
        private double GetPercentage(long StartTime, long EndTime, long CurrentTime)
        {
            return ((double)(CurrentTime - StartTime)) / ((double)(EndTime - StartTime)) * 100d;
        }

        private double GetPercentage(int ExpectedSamples, int CurrentSamples)
        {
            return ((double)CurrentSamples) / ((double)ExpectedSamples) * 100d;
        }

        /// <summary>
        /// Each row opens with a line break instead of ending with one, so the file has no trailing
        /// newline. A long in column 0 is the timestamp and drives progress by time; another
        /// non-null value is written verbatim with progress by row count; null leaves the cell
        /// empty and progress 0.
        /// </summary>
        private void WriteDataWithTime(ISource Source, long StartTime, long EndTime, CancellationToken Token)
        {
            int i = 0;
            int expSamples = GetExpectedSamples(StartTime, EndTime);
            foreach (object[] rowValues in Source.ReadRowValues(Token, interpolation))
            {
                Writer.WriteLine();
                i++;
                double percentage = 0;
                if (Token.IsCancellationRequested)
                {
                    return;
                }
                if (rowValues[0] is long)
                {
                    long currentTime = (long)rowValues[0];
                    WriteTime(StartTime, currentTime);
                    percentage = GetPercentage(StartTime, EndTime, currentTime);
                }
                else if (rowValues[0] != null)
                {
                    Writer.Write(rowValues[0]);
                    percentage = GetPercentage(expSamples, i);
                }
                WriteAllValues(rowValues, 1);
                Progress = percentage;
            }
        }

        /// <summary>
        /// Each value is preceded by the separator. With differing sample times and no
        /// interpolation the row is cut after its last non-null value, so [t, 1.5, null, null]
        /// writes only ,1.5; an all-null row keeps its full length.
        /// </summary>
        private void WriteAllValues(object[] values, int startIdx)
        {
            int iMax = values.Length;
            if (differentSampleTime && interpolation == InterpolationMode.None)
            {
                for (int i = iMax - 1; i >= 0; i--)
                {
                    if (values[i] != null)
                    {
                        iMax = i + 1;
                        break;
                    }
                }
            }
            for (int i = startIdx; i < iMax; i++)
            {
                Writer.Write(Seperator);
                WriteValue(values[i]);
            }
        }

        /// <summary>
        /// Used when rows carry no time: column 0 holds a zero-based counter and values start at
        /// index 0; 3 rows of 11 expected report about 27.3.
        /// </summary>
        private void WriteDataWithoutTime(ISource Source, long StartTime, long EndTime, CancellationToken Token)
        {
            int i = 0;
            int expSamples = GetExpectedSamples(StartTime, EndTime);
            foreach (object[] rowValues in Source.ReadRowValues(Token, interpolation))
            {
                if (Token.IsCancellationRequested)
                {
                    return;
                }
                Writer.WriteLine();
                Writer.Write(i++);
                WriteAllValues(rowValues, 0);
                Progress = GetPercentage(expSamples, i);
            }
        }

        /// <summary>
        /// Booleans become 1 or 0, floats and doubles use round-trip format with the configured
        /// decimal mark, other objects their ToString text, and null leaves the cell empty.
        /// </summary>
        private void WriteValue(object value)
        {
            if (value is bool)
            {
                bool val = (bool)value;
                if (val)
                {
                    Writer.Write("1");
                }
                else
                {
                    Writer.Write("0");
                }
            }
            else if (value is float)
            {
                float val = (float)value;
                Writer.Write(val.ToString("R", nfi)); // Roundtrip format, should NOT be truncated.
            }
            else if (value is double)
            {
                double val = (double)value;
                Writer.Write(val.ToString("R", nfi)); // Roundtrip format, should NOT be truncated.
            }
            else if (value != null)
            {
                Writer.Write(value.ToString());
            }
        }

        /// <summary>
        /// MS_SINCE_START divides the offset from StartTime by 10000, so an offset of 25000 is
        /// written as 2.5; FileTime and any other format write the raw value.
        /// </summary>
        private void WriteTime(long StartTime, long CurrentTime)
        {
            switch (TimeFormat)
            {
                case CSVSinkConfiguration.TimeStampFormat.MS_SINCE_START:
                    Writer.Write((CurrentTime - StartTime) / 10000d);
                    break;
                case CSVSinkConfiguration.TimeStampFormat.FileTime:
                default:
                    Writer.Write(CurrentTime);
                    break;
            }
        }

        public IEnumerable<IChannel[]> GetRowConfigurations(ISource Source)
        {
            var channels = Source.Channels.ToArray();
            yield return channels;
        }

        /// <summary>
        /// Opens the file, so it must precede InitChannels and WriteData. Each property becomes a
        /// line of its name and its separator-prefixed values; a blank line follows when any were
        /// written.
        /// </summary>
        public void Init(ReadOnlyCollection<IProperty> GlobalProperties, string SourceName)
        {
            InitFileStream();
            foreach (IProperty property in GlobalProperties)
            {
                Writer.Write(property.Name);
                foreach (string s in property.GetStringValues())
                {
                    Writer.Write(Seperator);
                    Writer.Write(s);
                }
                Writer.WriteLine();
            }
            if (GlobalProperties.Count > 0)
            {
                Writer.WriteLine();
            }
        }

        /// <summary>
        /// A property name gets a line the first time any channel has it: the name in column 0,
        /// channel k's value in column k+1, matching the data rows. For three channels and a name
        /// first seen on channel 1 this writes Unit, one separator for channel 0, then ,v1,v2,
        /// giving Unit,,v1,v2.
        /// </summary>
        public void InitChannels(ISource source)
        {
            var properties = new List<string>();
            ulong sampleTimeOnly = 0;
            for (int i = 0; i < source.SelectedChannels.Count; i++)
            {
                IChannel channel = source.SelectedChannels[i];
                if (i == 0)
                {
                    sampleTimeOnly = channel.SampleTime;
                }
                else if (sampleTimeOnly != channel.SampleTime)
                {
                    differentSampleTime = true;
                }
                foreach (IProperty property in channel.GetProperties())
                {
                    if (!properties.Contains(property.Name))
                    {
                        Writer.Write(property.Name);
                        for (int j = i; j > 0; j--)
                        {
                            Writer.Write(Seperator);
                        }
                        for (int j = i; j < source.SelectedChannels.Count; j++)
                        {
                            IChannel currentChannel = source.SelectedChannels[j];
                            Writer.Write(Seperator);
                            if (currentChannel.GetProperty(property.Name, out IProperty property2))
                            {
                                Writer.Write(property2.GetStringValue());
                            }
                        }
                        properties.Add(property.Name);
                        Writer.WriteLine();
                    }
                }
            }
            Channels = source.SelectedChannels.ToArray();
        }

        /// <summary>
        /// InitRead may clear hasTime to say rows carry no timestamp. Returns true only when all
        /// rows were written without cancellation; exceptions become false. The finally block
        /// always closes the file, deletes it only on cancellation, and calls CompleteRead, so a
        /// new Init is needed before writing again.
        /// </summary>
        public bool WriteData(ISource Source, long StartTime, long EndTime, CancellationToken Token)
        {
            bool hasTime = true;
            Source.InitRead(Channels, StartTime, EndTime, ref hasTime);
            try
            {
                if (hasTime)
                {
                    WriteDataWithTime(Source, StartTime, EndTime, Token);
                }
                else
                {
                    WriteDataWithoutTime(Source, StartTime, EndTime, Token);
                }
                return !Token.IsCancellationRequested;
            }
            catch
            {
                return false;
            }
            finally
            {
                if (Token.IsCancellationRequested)
                {
                    RemoveFileStream();
                }
                else
                {
                    CloseFileStream();
                }
                Source.CompleteRead();
            }
        }

        public void WriteDataColumn(IChannel Channel, object[] Values)
        {
            throw new NotImplementedException();
        }

        public void WriteDataRow(IChannel[] Channels, object[] Values)
        {
            throw new NotImplementedException();
        }

        #region IDisposable Support
        protected bool disposed = false;

        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }
            // Closes a file still open when WriteData never ran; the flag makes repeated calls do
            // nothing.
            CloseFileStream();
            disposed = true;
        }

        /// <summary>
        /// Internal Dispose method.
        /// </summary>
        /// <remarks>Externally should only be called in 'using' statement.</remarks>
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Destructor.
        /// </summary>
        ~CSVSink()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(false);
        }
        #endregion
    }
}
