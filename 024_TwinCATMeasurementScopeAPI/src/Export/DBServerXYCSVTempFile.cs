/*
 * Builds header properties for an X/Y CSV export in a database-server format, with one column for
 * X and one for Y. Name gives the channel name with " X" and " Y" appended. DataType finds the
 * sub-member interpreters used for X and for Y and maps each one's ADS data type to a bracketed
 * token, using the same table as the single-value export. Other header kinds pass empty strings to
 * the base GetProperty.
 */
using System.Linq;
using TwinCAT.Measurement.Scope.API.Model;
namespace TwinCAT.Measurement.Scope.API.Export
{
	internal class DBServerXYCSVTempFile : CSVXYTempFile
	{
        public DBServerXYCSVTempFile(Channel channel, string DirectoryPath, int count, char Seperator, System.Globalization.NumberFormatInfo nfi, bool ScaleValues, bool IncludeUnit, long StartTime, Scope2.Tools.TcTraceSource TraceSource) :
			base(channel, DirectoryPath, count, Seperator, nfi, ScaleValues, IncludeUnit, StartTime, TraceSource)
		{

		}

		public override string GetProperty(Scope2.Communications.HeaderKonfig header)
		{
			switch (header)
			{
				case Scope2.Communications.HeaderKonfig.Name:
					return GetProperty("Name", channel.Name + " X", channel.Name + " Y");

				case Scope2.Communications.HeaderKonfig.DataType:
					// Only interpreters whose acquisition is an AdsAcquisition are considered, so
					// the "as" cast after First cannot give null. First throws if no such X
					// interpreter exists.
					var ChannelToAnalyzeForX = channel.SubMember.OfType<AcquisitionInterpreter>().
						Where(x => x.Usage == DataUsage.X && x.Acquisition is AdsAcquisition).
						First().Acquisition as AdsAcquisition;
					// Y is chosen in the same way as X. The two can refer to different
					// acquisitions with different data types.
					var ChannelToAnalyzeForY = channel.SubMember.OfType<AcquisitionInterpreter>().
						Where(x => x.Usage == DataUsage.Y && x.Acquisition is AdsAcquisition).
						First().Acquisition as AdsAcquisition;
					return GetProperty("DataType", GetDBDataType(ChannelToAnalyzeForX.DataType), GetDBDataType(ChannelToAnalyzeForY.DataType));

				default:
					return GetProperty("", "");
			}
		}

		/// <summary>
		/// The mapping matches the single-value export. Unsigned types share their signed
		/// counterpart's token, and unlisted types give their enum name.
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
