using System.Linq;
using System.Text;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.Tools;

namespace TwinCAT.Measurement.Scope.API.Export
{
    /// <summary>
    /// Temp File writer for Database server access to an ADS value that is an array.
    /// </summary>
    internal class DbServerArrayCSVTempFile : CSVArrayTempFile
    {
        /// <summary>
        /// Create a new instance of <see cref="DbServerArrayCSVTempFile"/>.
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="DirectoryPath"></param>
        /// <param name="count"></param>
        /// <param name="Seperator"></param>
        /// <param name="nfi"></param>
        /// <param name="ScaleValue"></param>
        /// <param name="IncludeUnit"></param>
        /// <param name="StartTime"></param>
        /// <param name="TraceSource"></param>
        public DbServerArrayCSVTempFile(Channel channel, string DirectoryPath, int count, char Seperator, System.Globalization.NumberFormatInfo nfi, bool ScaleValue, bool IncludeUnit, long StartTime, TcTraceSource TraceSource)
            : base(channel, DirectoryPath, count, Seperator, Seperator, nfi, ScaleValue, IncludeUnit, StartTime, TraceSource)
        {
        }

        /// <summary>
        /// Gets the properties.
        /// </summary>
        /// <param name="header"></param>
        /// <returns></returns>
        public override string GetProperty(HeaderKonfig header)
        {
            // Each case returns a separator-joined row with one entry per array element, so all
            // header rows line up column for column.
            switch (header)
            {
                case HeaderKonfig.Name:
                    // Channel names get the element index appended (Name_0, Name_1, ...), so every
                    // array element has its own column name.
                    return this.GetProperty("Name", this.channel.Name, true);
                case HeaderKonfig.DataType:
                    // First() throws InvalidOperationException when the channel holds no
                    // AdsAcquisition, so this row can only be built for channels fed by ADS.
                    AdsAcquisition acquisition = this.channel.ContainedAcquisitions.OfType<AdsAcquisition>().First();
                    // The type is not indexed: every element of an array shares the same column
                    // type.
                    return this.GetProperty("DataType", this.GetDBDataType(acquisition.DataType), false);
                default:
                    // Other header rows still emit a separator-joined run of empty entries, which
                    // keeps the column count equal to the other rows.
                    return this.GetProperty("", "", false);
            }
        }

        /// <summary>
        /// Gets the db data type.
        /// </summary>
        /// <param name="Datatype"></param>
        /// <returns></returns>
        protected string GetDBDataType(Scope2DataType Datatype)
        {
            // Maps each ADS element type to a database column type wide enough to hold its full
            // range. Unsigned types move up one size: UInt16 becomes Integer and UInt32 becomes
            // BigInt, because the matching signed type would overflow.
            switch (Datatype)
            {
                case (Scope2DataType.BIT):
                    return "[#Bit#]";
                case (Scope2DataType.INT16):
                    return "[#SmallInt#]";
                case Scope2DataType.INT32:
                    return "[#Integer#]";
                case Scope2DataType.INT64:
                    return "[#BigInt#]";
                case Scope2DataType.UINT8:
                    return "[#TinyInt#]";
                case Scope2DataType.REAL32:
                    return "[#Real#]";
                case Scope2DataType.REAL64:
                    return "[#Float#]";
                case Scope2DataType.UINT16:
                    return "[#Integer#]";
                case Scope2DataType.UINT32:
                    return "[#BigInt#]";
                // UInt64 also maps to BigInt, which is signed 64-bit, so values above
                // Int64.MaxValue do not fit this column type.
                case Scope2DataType.UINT64:
                    return "[#BigInt#]";
                case Scope2DataType.INT8:
                    return "[#SmallInt#]";
                default:
                    // Unmapped types fall back to the enum name, not a bracketed column type.
                    return Datatype.ToString();
            }
        }

        #region Channel Properties

        /// <summary>
        /// Gets the property value once per array element, optionally suffixed with the element index.
        /// </summary>
        /// <param name="Category"></param>
        /// <param name="YValue"></param>
        /// <param name="IsExtended"></param>
        /// <returns></returns>
        protected string GetProperty(string Category, object YValue, bool IsExtended)
        {
            // Category is not written. Only YValue is repeated, once per element.
            StringBuilder builder = new StringBuilder();

            // For example, with ArrayLength 4, separator ';' and IsExtended set, value "Speed"
            // gives "Speed_0;Speed_1;Speed_2;Speed_3". If ArrayLength is 0 or less, the result is an
            // empty string.
            for (int i = 0; i < this.ArrayLength; i++)
            {
                // The separator goes only between entries, so there is no leading or trailing
                // separator.
                if (i == 0)
                {
                    builder.AppendFormat("{0}", YValue);
                }
                else
                {
                    builder.AppendFormat("{0}{1}", this.Seperator, YValue);
                }
                if (IsExtended)
                {
                    builder.AppendFormat("_{0}", i);
                }
            }
            return builder.ToString();
        }
        #endregion
    }
}
