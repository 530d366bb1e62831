/*
 * Builds header properties for a CSV export file in a database-server format. The Name header uses
 * the channel name. The DataType header takes the first ADS acquisition in the channel and turns
 * its data type into a bracketed type token. Any other header kind passes an empty name and value
 * to the base GetProperty overload.
 */
using System.Linq;
using TwinCAT.Measurement.Scope.API.Model;
namespace TwinCAT.Measurement.Scope.API.Export
{
	internal class DBServerCSVTempFile : CSVTempFile
	{
        public DBServerCSVTempFile(Channel channel, string DirektoryPath, int count, char Seperator, System.Globalization.NumberFormatInfo nfi, bool ScaleValues, bool IncludeUnit, long StartTime, Scope2.Tools.TcTraceSource TraceSource) :
			base(channel, DirektoryPath, count, Seperator, nfi, ScaleValues, IncludeUnit, StartTime, TraceSource)
		{

		}

		public override string GetProperty(Scope2.Communications.HeaderKonfig header)
		{
			switch (header)
			{
				case Scope2.Communications.HeaderKonfig.Name:
					return GetProperty("Name", channel.Name);

				case Scope2.Communications.HeaderKonfig.DataType:
					// First throws InvalidOperationException when the channel contains no
					// AdsAcquisition. When there are several, only the first one decides the type.
					var ChannelToAnalyze = channel.ContainedAcquisitions.OfType<AdsAcquisition>().First();
					return GetProperty("DataType", GetDBDataType(ChannelToAnalyze.DataType));

				default:
					return GetProperty("", "");
			}
		}

		/// <summary>
		/// Signed and unsigned types of the same width give the same token, so INT32 and UINT32
		/// both give "[#Integer#]". Any type not listed falls back to the enum member's own name.
		/// </summary>
		protected string GetDBDataType(Scope2.Communications.Scope2DataType Datatype)
		{
			switch (Datatype)
			{
				case Scope2.Communications.Scope2DataType.BIT:
					return "[#Bit#]";
				case Scope2.Communications.Scope2DataType.INT16:
					return "[#SmallInt#]";
				case Scope2.Communications.Scope2DataType.INT32:
					return "[#Integer#]";
				case Scope2.Communications.Scope2DataType.INT64:
					return "[#BigInt#]";
				case Scope2.Communications.Scope2DataType.INT8:
					return "[#TinyInt#]";
				case Scope2.Communications.Scope2DataType.REAL32:
					return "[#Real#]";
				case Scope2.Communications.Scope2DataType.REAL64:
					return "[#Float#]";
				case Scope2.Communications.Scope2DataType.UINT32:
					return "[#Integer#]";
				case Scope2.Communications.Scope2DataType.UINT64:
					return "[#BigInt#]";
				case Scope2.Communications.Scope2DataType.UINT16:
					return "[#SmallInt#]";
				default:
					return Datatype.ToString();
			}
		}

	}
}
