/*
 * Flags choosing which fields a JSON data set message carries; members combine by bitwise OR, so
 * DataSetWriterId with Timestamp gives 9.
 */
namespace NormeTra.UaBase
{
	using System;
	using System.CodeDom.Compiler;
	using System.Runtime.Serialization;
	
	
	[DataContractAttribute(Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd")]
	[FlagsAttribute()]
	public enum JsonDataSetMessageContentMask : uint {
		
		/// <summary>
		/// Zero means no optional field is included.
		/// </summary>
		[EnumMemberAttribute(Value="None_0")]
		None = 0U,
		
		[EnumMemberAttribute(Value="DataSetWriterId_1")]
		DataSetWriterId = 1U,
		
		[EnumMemberAttribute(Value="MetaDataVersion_2")]
		MetaDataVersion = 2U,
		
		[EnumMemberAttribute(Value="SequenceNumber_4")]
		SequenceNumber = 4U,
		
		[EnumMemberAttribute(Value="Timestamp_8")]
		Timestamp = 8U,
		
		[EnumMemberAttribute(Value="Status_16")]
		Status = 16U,
	}
}
