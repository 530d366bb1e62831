using System.Linq;
using TwinCAT.Measurement.Scope.API.Model;
namespace TwinCAT.Measurement.Scope.API.Export
{
	/// <summary>
	/// CSV temp file whose header carries database column type tags in place of the plain type
	/// names.
	/// </summary>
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
				case Scope2.Communications.HeaderKonfig.CHANNELNAME:
					return GetProperty("Name", channel.Name);

				case Scope2.Communications.HeaderKonfig.DATA_TYPE:
					// Uses the first ADS acquisition in the channel. First throws if the channel
					// contains none.
					var ChannelToAnalyze = channel.ContainedAcquisitions.OfType<AdsAcquisition>().First();
					return GetProperty("DataType", GetDBDataType(ChannelToAnalyze.DataType));

				default:
					return GetProperty("", "");
			}
		}

		/// <summary>
		/// Signed and unsigned types of the same width map to the same tag, for example DINT and
		/// UDINT both give Integer. LREAL maps to Float and REAL to Real. Types not listed fall
		/// back to the enum name.
		/// </summary>
		protected string GetDBDataType(Scope2.Communications.Scope2DataType Datatype)
		{
			switch (Datatype)
			{
				case Scope2.Communications.Scope2DataType.BIT:
					return "[#Bit#]";
				case Scope2.Communications.Scope2DataType.INT:
					return "[#SmallInt#]";
				case Scope2.Communications.Scope2DataType.DINT:
					return "[#Integer#]";
				case Scope2.Communications.Scope2DataType.LINT:
					return "[#BigInt#]";
				case Scope2.Communications.Scope2DataType.SINT:
					return "[#TinyInt#]";
				case Scope2.Communications.Scope2DataType.REAL:
					return "[#Real#]";
				case Scope2.Communications.Scope2DataType.LREAL:
					return "[#Float#]";
				case Scope2.Communications.Scope2DataType.UDINT:
					return "[#Integer#]";
				case Scope2.Communications.Scope2DataType.ULINT:
					return "[#BigInt#]";
				case Scope2.Communications.Scope2DataType.RTICKS:
					return "[#BigInt#]";
				case Scope2.Communications.Scope2DataType.UINT:
					return "[#SmallInt#]";
				default:
					return Datatype.ToString();
			}
		}

	}
}
