/*
 * Exports measurement rows from an ISource into TwinCAT IoT binary data files whose symbol layout
 * describes every channel. InitChannels turns the channel tree into symbol types and offsets and
 * collects the leaf channels with byte converters. WriteData reads rows on the calling thread into
 * a bounded queue while a second thread packs each row into a binary sample and writes it,
 * starting a new data file whenever a size or sample limit is reached. A failure on that thread is
 * stored and signalled through a token source, so the reading loop stops and WriteData rethrows
 * it. Init, InitChannels and WriteData must be called in that order.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading;
using TwinCAT.IoT.Communication.File;
using TwinCAT.IoT.Communication.PayLoad;
using TwinCAT.IoT.Communication.Stream;

namespace TwinCAT.Measurement.Export.Utilities
{
    public class IotFileSink : ISink, IDisposable
    {
        /// <summary>
        /// Links a leaf channel to its symbol in the symbol stream and to the function turning one
        /// of its values into the bytes stored at that symbol.
        /// </summary>
        private class ChannelSymbol
        {
            public ChannelSymbol(IChannel channel, TcIoTSymbol symbol, Func<object, byte[]> converter)
            {
                this.Channel = channel;
                this.Symbol = symbol;
                this.Converter = converter;
            }

            public IChannel Channel { get; }
            public TcIoTSymbol Symbol { get; }
            public Func<object, byte[]> Converter { get; }
        }

        private IotFileSinkConfiguration _config;
        /// <summary>
        /// Leaf channels in FindSymbols' depth-first order; the writer puts row value s+1 into
        /// _channels[s], which lines up because WriteData passes this same list to InitRead.
        /// </summary>
        private List<ChannelSymbol> _channels;
        private TcIoTStream_Symbols _symbolInfo;
        /// <summary>
        /// Guards the lazy creation of the three lookup tables below.
        /// </summary>
        private readonly object _dictLock = new object();
        /// <summary>
        /// Bounded to 100 rows by Init, so the reading thread blocks on Add when the writer thread
        /// falls behind.
        /// </summary>
        private BlockingCollection<object[]> _samples;
        private string _destinationPath;
        private long _startTime;
        /// <summary>
        /// Smallest sample time among the top-level channels, found by InitChannels; used for the
        /// stream header and the progress estimate.
        /// </summary>
        private long _sampleTime;
        private TcIoTBinaryStreamHeader.AnalyticsCompressionMethod _compression;
        private bool _appendLayoutFolder;
        private int _compressionWidth;
        private TcIoTBinaryStreamHeader.AnalyticsStreamHeaderFlags _headerFlags;
        private InterpolationMode _interpolation;
        private long _maxFileSize;
        private long _maxSampleCount;

        /// <summary>
        /// Static, so generated names such as ExportStruct0 and ExportStruct1 keep counting across
        /// all instances in the process.
        /// </summary>
        private static int StructNum;

        /// <summary>
        /// Cancelled by the writer thread when it fails or sees Token cancelled, which ends a
        /// pending Add in WriteData; _writerException keeps the failure for WriteData to rethrow.
        /// </summary>
        private CancellationTokenSource _writerFailed;
        private Exception _writerException;

        public IotFileSink(IotFileSinkConfiguration config)
        {
            _compression = config.Compression;
            _headerFlags = config.HeaderFlags;
            _destinationPath = config.DestinationPath;
            _maxFileSize = config.MaxFileSize;
            _maxSampleCount = config.MaxSampleCount;
            _compressionWidth = config.CompressionWidth;
            _appendLayoutFolder = config.AppendLayoutFolder;
            _config = config;
        }

        public bool CanPull => true;

        public bool CanPush => false;

        public int CanHandleColumn => 0;

        public int CanHandleRow => 1;

        public int RowCount => 0;

        private Dictionary<TypeCode, Func<object, byte[]>> _byteConvertDict = null;
        /// <summary>
        /// Returns the byte converter for a scalar type code. Numeric, Boolean and Char values go
        /// through BitConverter in machine byte order, so Boolean yields one byte and Char two;
        /// Byte and SByte become one byte. Any other type code except String returns null.
        /// </summary>
        private Func<object, byte[]> TypeToConverter(IHierarchyChannel channel)
        {
            lock (_dictLock)
            {
                if (_byteConvertDict == null)
                {
                    _byteConvertDict = new Dictionary<TypeCode, Func<object, byte[]>>();

                    _byteConvertDict.Add(TypeCode.Double, x => BitConverter.GetBytes(Convert.ToDouble(x)));
                    _byteConvertDict.Add(TypeCode.Single, x => BitConverter.GetBytes(Convert.ToSingle(x)));
                    _byteConvertDict.Add(TypeCode.Int64, x => BitConverter.GetBytes(Convert.ToInt64(x)));
                    _byteConvertDict.Add(TypeCode.Int32, x => BitConverter.GetBytes(Convert.ToInt32(x)));
                    _byteConvertDict.Add(TypeCode.Int16, x => BitConverter.GetBytes(Convert.ToInt16(x)));
                    _byteConvertDict.Add(TypeCode.SByte, x => new byte[] { (byte)Convert.ToSByte(x) });
                    _byteConvertDict.Add(TypeCode.Boolean, x => BitConverter.GetBytes(Convert.ToBoolean(x)));
                    _byteConvertDict.Add(TypeCode.UInt64, x => BitConverter.GetBytes(Convert.ToUInt64(x)));
                    _byteConvertDict.Add(TypeCode.UInt32, x => BitConverter.GetBytes(Convert.ToUInt32(x)));
                    _byteConvertDict.Add(TypeCode.UInt16, x => BitConverter.GetBytes(Convert.ToUInt16(x)));
                    _byteConvertDict.Add(TypeCode.Byte, x => new byte[] { Convert.ToByte(x) });
                    _byteConvertDict.Add(TypeCode.Char, x => BitConverter.GetBytes(Convert.ToChar(x)));
                }
            }

            if (_byteConvertDict.ContainsKey(channel.TypeCode))
            {
                return _byteConvertDict[channel.TypeCode];
            }
            else if (channel.TypeCode == TypeCode.String)
            {
                // The closure captures the channel, so each string channel gets a buffer of
                // exactly its StringTypeOptions.Length bytes, zero-padded or cut: with length 10
                // and a single-byte encoding, abc gives 3 bytes and 7 zeros, and a 12-byte
                // encoding keeps its first 10. Null or empty text leaves all bytes zero.
                return x =>
                {
                    byte[] bytes = new byte[channel.StringTypeOptions.Length];

                    string impString = Convert.ToString(x);

                    if (!string.IsNullOrEmpty(impString))
                    {
                        byte[] strBytes = channel.StringTypeOptions.Encoding.GetBytes(impString);
                        if (strBytes.Length <= bytes.Length)
                        {
                            strBytes.CopyTo(bytes, 0);
                        }
                        else
                        {
                            Array.Copy(strBytes, 0, bytes, 0, bytes.Length);
                        }
                    }

                    return bytes;
                };
            }
            return null;
        }

        /// <summary>
        /// For array channels without sub-channels: every element goes through the scalar converter
        /// of the channel's type code and the bytes are concatenated, so an Int32 array {1, 2}
        /// gives 8 bytes; a value that is not an Array gives an empty result.
        /// </summary>
        private Func<object, byte[]> TypeToArrayConverter(IHierarchyChannel channel)
        {
            var baseConverter = TypeToConverter(channel);
            return (x) =>
            {
                var bytes = new List<byte>();
                Array arr = x as Array;
                if (arr != null)
                {
                    foreach (var element in arr)
                    {
                        bytes.AddRange(baseConverter(element));
                    }
                }
                return bytes.ToArray();
            };
        }

        private Dictionary<TypeCode, string> _typeToStringDict = null;
        /// <summary>
        /// Maps a type code to the IEC type name used in the symbol stream; codes not in the table,
        /// such as Char or String, give VOID.
        /// </summary>
        private string TypeToString(TypeCode type)
        {
            lock (_dictLock)
            {
                if (_typeToStringDict == null)
                {
                    _typeToStringDict = new Dictionary<TypeCode, string>();
                    _typeToStringDict.Add(TypeCode.Double, "LREAL");
                    _typeToStringDict.Add(TypeCode.Single, "REAL");
                    _typeToStringDict.Add(TypeCode.Byte, "BYTE");
                    _typeToStringDict.Add(TypeCode.SByte, "SINT");
                    _typeToStringDict.Add(TypeCode.Int16, "INT");
                    _typeToStringDict.Add(TypeCode.Int32, "DINT");
                    _typeToStringDict.Add(TypeCode.Int64, "LINT");
                    _typeToStringDict.Add(TypeCode.Boolean, "BOOL");
                    _typeToStringDict.Add(TypeCode.UInt64, "ULINT");
                    _typeToStringDict.Add(TypeCode.UInt32, "UDINT");
                    _typeToStringDict.Add(TypeCode.UInt16, "UINT");
                }
            }

            if (_typeToStringDict.ContainsKey(type))
            {
                return _typeToStringDict[type];
            }
            return "VOID";
        }

        private Dictionary<TypeCode, uint> _typeToSizeDict = null;
        /// <summary>
        /// Returns the bit width for a type code, or 8 for any code not listed.
        /// </summary>
        private uint TypeToSize(TypeCode type)
        {
            lock (_dictLock)
            {
                if (_typeToSizeDict == null)
                {
                    _typeToSizeDict = new Dictionary<TypeCode, uint>();
                    _typeToSizeDict.Add(TypeCode.Double, 64);
                    _typeToSizeDict.Add(TypeCode.Single, 32);
                    _typeToSizeDict.Add(TypeCode.Byte, 8);
                    _typeToSizeDict.Add(TypeCode.Int16, 16);
                    _typeToSizeDict.Add(TypeCode.Int32, 32);
                    _typeToSizeDict.Add(TypeCode.Int64, 64);
                    _typeToSizeDict.Add(TypeCode.Boolean, 8);
                    _typeToSizeDict.Add(TypeCode.UInt64, 64);
                    _typeToSizeDict.Add(TypeCode.UInt32, 32);
                    _typeToSizeDict.Add(TypeCode.UInt16, 16);
                }
            }

            if (_typeToSizeDict.ContainsKey(type))
            {
                return _typeToSizeDict[type];
            }
            return 8;
        }

        /// <summary>
        /// Runs on its own thread and consumes queued rows until the queue is completed and empty
        /// or Token is cancelled; it does nothing unless a destination and a symbol layout exist.
        /// The output folder is reported back through the configuration, and one header holding
        /// data size, compression, flags, sample time and the layout hash serves every data file.
        /// </summary>
        private void Writer(CancellationToken token)
        {
            if (_destinationPath != null && _symbolInfo != null)
            {
                TcIoTFileDataWriter dataFile = null;
                try
                {
                    using (var fileStream = new TcIoTFileWriter(_destinationPath, _symbolInfo.SymbolStream, _appendLayoutFolder))
                    {
                        _config.ExportedFolder = fileStream.Folder;
                        var analyticsStreamHeader = new TcIoTBinaryStreamHeader(
                            1,
                            1,
                            (uint)_symbolInfo.DataSize,
                            _compression,
                            _headerFlags,
                            (uint)_sampleTime,
                            _symbolInfo.SymbolStream.Header.Hash);

                        long sampleCount = 0;
                        try
                        {
                            do
                            {
                                object[] values;
                                // Waits without time limit; cancelling Token throws
                                // OperationCanceledException, caught below, while a completed
                                // empty queue returns false and the loop condition ends the loop.
                                if (_samples.TryTake(out values, int.MaxValue, token))
                                {
                                    // Column 0 must be a boxed long timestamp, later passed to
                                    // DateTime.FromFileTime for the file name; any other value
                                    // makes this cast throw and fail the writer.
                                    long dateTime = (long)values[0];

                                    // A data file is opened on the first row and again after each
                                    // rollover, named after that row's local time, and the
                                    // header's start time is set to it.
                                    if (dataFile == null)
                                    {
                                        if (_compression == TcIoTBinaryStreamHeader.AnalyticsCompressionMethod.none)
                                        {
                                            analyticsStreamHeader.StreamStartTime = dateTime;
                                            dataFile = fileStream.CreateDataFileWriter(
                                                string.Format("Acquisition-{0}#{1}.tay", DateTime.FromFileTime(dateTime).ToString("yyyy-MM-ddTHH-mm-ss-fff"), "Record0"),
                                                analyticsStreamHeader,
                                                "Record0");
                                        }
                                        else
                                        {
                                            analyticsStreamHeader.StreamStartTime = dateTime;
                                            dataFile = fileStream.CreateDataFileCompressWriter(
                                                string.Format("Acquisition-{0}#{1}.tay", DateTime.FromFileTime(dateTime).ToString("yyyy-MM-ddTHH-mm-ss-fff"), "Record0"),
                                                analyticsStreamHeader,
                                                "Record0",
                                                _compression,
                                                _compressionWidth);
                                        }
                                    }

                                    // Each channel's converted bytes go to its symbol's place in a
                                    // sample of DataSize bytes stamped with the row time.
                                    using (var binSampleWriter = new TcIoTBinaryStreamSampleWriter(analyticsStreamHeader.DataSize))
                                    {
                                        binSampleWriter.Timestamp = dateTime;

                                        for (int s = 0; s < _channels.Count; s++)
                                        {
                                            binSampleWriter.Write(_channels[s].Symbol, _channels[s].Converter(values[s + 1]));
                                        }
                                        binSampleWriter.Flush();

                                        dataFile.Write(binSampleWriter.Sample);
                                    }

                                    sampleCount++;
                                    // Flushing every 50 samples limits how much data waits in
                                    // buffers.
                                    if (sampleCount % 50 == 0)
                                    {
                                        dataFile.Flush();
                                    }
                                    // Rolls over once the stream position reaches MaxFileSize or
                                    // MaxSampleCount samples are written; with a count limit of
                                    // 1000 the 1001st row opens a new file with its own start
                                    // time.
                                    if (dataFile.StreamPosition >= _maxFileSize || sampleCount >= _maxSampleCount)
                                    {
                                        dataFile.Flush();
                                        dataFile.Dispose();
                                        dataFile = null;
                                        sampleCount = 0;
                                    }
                                }
                            } while (!token.IsCancellationRequested && !_samples.IsCompleted);
                        }
                        catch (OperationCanceledException)
                        {
                        }

                        // Writes out what the current file still buffers, however the loop ended.
                        dataFile?.Flush();
                    }
                }
                catch (Exception e)
                {
                    // Any failure, including while opening files, is kept and signalled so
                    // WriteData stops adding rows and rethrows it.
                    _writerException = e;
                    _writerFailed?.Cancel();
                }

                try
                {
                    // When Token ended the loop, the producer side is cancelled too, freeing an
                    // Add blocked on a full queue; an exception from Cancel is ignored, and a data
                    // file still open is disposed.
                    if (token.IsCancellationRequested)
                    {
                        _writerFailed?.Cancel();
                    }
                }
                catch
                {

                }
                finally
                {
                    dataFile?.Dispose();
                }
            }

        }

        public IEnumerable<IChannel[]> GetRowConfigurations(ISource Source)
        {
            var channels = Source.Channels.ToArray();
            yield return channels;
        }

        public double Progress
        {
            get
            {
                return _progress;
            }
            set
            {
                // ProgressChanged is raised through OnProgressChanged only when the value changes,
                // on the thread that sets Progress, which in WriteData is the caller's thread.
                if (_progress != value)
                {
                    _progress = value;
                    OnProgressChanged();
                }
            }

        }

        public event EventHandler ProgressChanged;

        protected internal virtual void OnProgressChanged()
        {
            ProgressChanged?.Invoke(this, EventArgs.Empty);
        }

        private double _progress;

        /// <summary>
        /// Only creates the queue; global properties and the source name are not written. WriteData
        /// completes the queue, after which Add throws, so each export needs a fresh Init.
        /// </summary>
        public void Init(ReadOnlyCollection<IProperty> GlobalProperties, string SourceName)
        {
            _samples = new BlockingCollection<object[]>(100);
        }

        /// <summary>
        /// Builds the layout from all source channels. Each top-level channel gets a type from
        /// BuildChannelStruct and a symbol at a running byte offset, so an LREAL followed by a DINT
        /// lands at offsets 0 and 8. A second pass, once every type exists, collects leaf symbols
        /// and converters in _channels, and CreateLayout finishes the stream.
        /// </summary>
        public void InitChannels(ISource source)
        {
            _channels = new List<ChannelSymbol>();

            var symStream = new TcIoTSymbolStream(true);
            uint offset = 0;
            foreach (var channel in source.Channels)
            {
                // Zero means no sample time seen yet; otherwise the smallest is kept.
                if (_sampleTime == 0 || _sampleTime > (long)channel.SampleTime)
                {
                    _sampleTime = (long)channel.SampleTime;
                }

                var symbol = BuildChannelStruct(ref symStream, channel);
                symStream.AddNewSymbol(channel.Name, string.Empty, symbol.DataType,
                    0, offset, string.Empty, new List<KeyValuePair<string, string>>());
                offset += (uint)symStream.GetTypeByteSize(symbol.DataType);
            }
            foreach (var channel in source.Channels)
            {
                FindSymbols(ref symStream, channel);
            }

            _symbolInfo = new TcIoTStream_Symbols(symStream);
            _symbolInfo.SymbolStream.CreateLayout(true);
        }

        /// <summary>
        /// Recursively registers a channel's type and returns a member description naming it.
        /// Structs use their own or a generated name and are created from their sub-channels only
        /// if the name is new, so a later struct of the same name reuses the first definition.
        /// Arrays become ARRAY [0..n-1] OF element, e.g. four Int32 give ARRAY [0..3] OF DINT; the
        /// first sub-channel supplies the element type when it is a struct, array or string.
        /// </summary>
        private TcJsonValue BuildChannelStruct(ref TcIoTSymbolStream symStream, IHierarchyChannel channel)
        {
            if (channel.IsStruct)
            {
                string structType = channel.StructName;
                if (structType == null)
                {
                    structType = "ExportStruct" + StructNum;
                    StructNum++;
                }
                if (!symStream.TypeExists(structType))
                {
                    var values = new List<TcJsonValue>();
                    foreach (var subChannel in channel.SubChannels)
                    {
                        values.Add(BuildChannelStruct(ref symStream, subChannel));
                    }
                    symStream.CreateStructuredType(structType, values);
                }
                return new TcJsonValue(channel.Name, 0, structType, "", false);
            }
            else if (channel.IsArray)
            {
                string arrayType = TypeToString(channel.TypeCode);
                string arrayBaseType = "ARRAY [0.." + (channel.ArrayLength - 1) + "] OF " + arrayType;
                if (channel.SubChannels.Any())
                {
                    if (channel.SubChannels[0].IsStruct || channel.SubChannels[0].IsArray || channel.SubChannels[0].TypeCode == TypeCode.String)
                    {
                        arrayType = BuildChannelStruct(ref symStream, channel.SubChannels[0]).DataType;
                    }
                    if (string.IsNullOrEmpty(arrayType))
                    {
                        arrayType = TypeToString(channel.SubChannels[0].TypeCode);
                    }
                    arrayBaseType = "ARRAY [0.." + (channel.ArrayLength - 1) + "] OF " + arrayType;
                }
                if (!symStream.TypeExists(arrayBaseType))
                {
                    symStream.CreateArray(arrayType, (uint)channel.ArrayLength);
                }
                return new TcJsonValue(channel.Name, 0, arrayBaseType, "", false);
            }
            else
            {
                if (channel.TypeCode == TypeCode.String)
                {
                    // Length defaults to 256 bytes without options, and the type name counts one
                    // less, so length 81 gives STRING(80); other encodings than UTF-8 give WSTRING
                    // with twice the bytes.
                    int iLength = (int)(channel.StringTypeOptions?.Length ?? 256);
                    string strType = string.Format("STRING({0})", iLength - 1);

                    if (channel.StringTypeOptions.Encoding == Encoding.UTF8)
                    {
                        if (!symStream.TypeExists(strType))
                        {
                            symStream.CreateStringType(iLength);
                        }
                    }
                    else
                    {
                        strType = string.Format("WSTRING({0})", iLength - 1);

                        if (!symStream.TypeExists(strType))
                        {
                            symStream.CreateWStringType(iLength * 2);
                        }
                    }
                    return new TcJsonValue(channel.Name, 0, strType, "", false);
                }
                return new TcJsonValue(channel.Name, 0, TypeToString(channel.TypeCode), "", false);
            }
        }

        /// <summary>
        /// Walks the tree depth-first and adds one ChannelSymbol, found by full name, per scalar
        /// and per array without sub-channels; structs and arrays with sub-channels only recurse.
        /// This order fixes the value positions in every row.
        /// </summary>
        private void FindSymbols(ref TcIoTSymbolStream symStream, IHierarchyChannel channel)
        {
            if (!(channel.IsStruct || channel.IsArray))
            {
                var symbol = new ChannelSymbol(channel, symStream.Symbols.FindSymbol(channel.FullName, false), TypeToConverter(channel));
                _channels.Add(symbol);
            }
            if (channel.IsArray && channel.SubChannels.Count == 0)
            {
                var symbol = new ChannelSymbol(channel, symStream.Symbols.FindSymbol(channel.FullName, false), TypeToArrayConverter(channel));
                _channels.Add(symbol);
            }

            foreach (var subChannel in channel.SubChannels)
            {
                FindSymbols(ref symStream, subChannel);
            }
        }

        public bool WriteData(ISource Source, long StartTime, long EndTime, CancellationToken Token)
        {
            _startTime = StartTime;

            bool hasTime = true;

            // rows is the expected row count divided by 100, so current / rows is a percentage: a
            // span of 1000 with sample time 10 gives 101 expected rows, rows = 1.01, and 101 added
            // rows report 100.
            double rows = ((EndTime - StartTime) / _sampleTime + 1) / 100d;
            // Reads the leaf channels in _channels order so each row lines up with the converters;
            // hasTime is not checked afterwards.
            Source.InitRead(_channels.Select(x => x.Channel).ToArray(), StartTime, EndTime, ref hasTime);
            _writerFailed = new CancellationTokenSource();
            Thread thr = new Thread(() => Writer(Token));
            try
            {
                thr.Start();

                double current = 0;
                foreach (var row in Source.ReadRowValues(Token, _interpolation))
                {
                    if (Token.IsCancellationRequested)
                    {
                        break;
                    }
                    if (_writerFailed.Token.IsCancellationRequested)
                    {
                        break;
                    }
                    // Add blocks while 100 rows are queued; the writer's token lets a writer
                    // failure or cancellation end that wait with OperationCanceledException.
                    _samples.Add(row, _writerFailed.Token);
                    current++;
                    Progress = current / rows;
                }
            }
            catch (OperationCanceledException e)
            {
                // A cancellation caused by a writer failure surfaces as the writer's exception;
                // otherwise, as when Token was cancelled during a blocked Add, the cancellation
                // itself propagates.
                if (_writerException != null)
                {
                    throw _writerException;
                }
                else
                {
                    throw e;
                }
            }
            finally
            {
                // CompleteAdding lets the writer drain the remaining rows and stop; Join waits for
                // it before disposing the token source it may still cancel.
                _samples.CompleteAdding();
                Source.CompleteRead();
                thr.Join();
                _writerFailed.Dispose();
            }

            // A writer that failed while no Add was blocked (a short export) is reported too.
            if (_writerException != null)
            {
                throw _writerException;
            }
            return true;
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
        private bool disposedValue = false; // Redundante Aufrufe ermitteln

        /// <summary>
        /// Only sets the flag; the file and writer thread are released by WriteData itself.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                disposedValue = true;
            }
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
        #endregion
    }
}
