using TwinCAT.IoT.Communication.Stream;

namespace TwinCAT.Measurement.Export.Utilities
{
    public class IotFileSinkConfiguration : SinkConfiguration
    {
        private string _exportedFolder;

        public string DestinationPath { get; set; }
        /// <summary>Writes into a sub-folder of the destination named after the symbol layout.</summary>
        public bool AppendLayoutFolder { get; set; }
        public TcIoTBinaryStreamHeader.AnalyticsCompressionMethod Compression { get; set; } = TcIoTBinaryStreamHeader.AnalyticsCompressionMethod.none;
        public int CompressionWidth { get; set; } = 8;
        public TcIoTBinaryStreamHeader.AnalyticsStreamHeaderFlags HeaderFlags { get; set; } = TcIoTBinaryStreamHeader.AnalyticsStreamHeaderFlags.AbsoluteTimestamps;
        /// <summary>A data file is closed and the next one begun once it holds this many bytes.</summary>
        public long MaxFileSize { get; set; } = long.MaxValue;
        /// <summary>A data file is closed and the next one begun once it holds this many samples.</summary>
        public long MaxSampleCount { get; set; } = long.MaxValue;

        /// <summary>The folder the sink has written to, set by the sink.</summary>
        public string ExportedFolder
        {
            get { return _exportedFolder; }
            set
            {
                if (_exportedFolder != value)
                {
                    _exportedFolder = value;
                    OnPropertyChanged(nameof(ExportedFolder));
                }
            }
        }

        public override ISink CreateSink()
        {
            return new IotFileSink(this);
        }
    }
}
