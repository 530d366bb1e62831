namespace TwinCAT.Measurement.Export.Utilities
{
    public class CSVSinkConfiguration : SinkConfiguration
    {
        public enum TimeStampFormat
        {
            /// <summary>The time stamp as 100 ns ticks (file time).</summary>
            FileTime,
            /// <summary>Milliseconds since the start of the export.</summary>
            MS_SINCE_START
        }

        public string DestinationPath { get; set; }
        public char Seperator { get; set; } = ',';
        public string DecimalMark { get; set; } = ".";
        public TimeStampFormat TimeFormat { get; set; } = TimeStampFormat.FileTime;
        public InterpolationMode Interpolation { get; set; } = InterpolationMode.None;

        public override ISink CreateSink()
        {
            return new CSVSink(this);
        }
    }
}
