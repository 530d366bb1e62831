/*
 * Flags choosing which header parts and identifiers a JSON network message carries; each member
 * owns one bit, so masks are combined and tested with bitwise operators.
 */
namespace NormeTra.UaBase
{
	using System;
	using System.CodeDom.Compiler;
	using System.Runtime.Serialization;
	
	
	[DataContractAttribute(Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd")]
	[FlagsAttribute()]
	public enum JsonNetworkMessageContentMask : uint {
		
		[EnumMemberAttribute(Value="None_0")]
		None = 0U,
		
		[EnumMemberAttribute(Value="NetworkMessageHeader_1")]
		NetworkMessageHeader = 1U,
		
		[EnumMemberAttribute(Value="DataSetMessageHeader_2")]
		DataSetMessageHeader = 2U,
		
		/// <summary>
		/// Bit 4; for example NetworkMessageHeader, PublisherId and this flag together give 13.
		/// </summary>
		[EnumMemberAttribute(Value="SingleDataSetMessage_4")]
		SingleDataSetMessage = 4U,
		
		[EnumMemberAttribute(Value="PublisherId_8")]
		PublisherId = 8U,
		
		[EnumMemberAttribute(Value="DataSetClassId_16")]
		DataSetClassId = 16U,
		
		[EnumMemberAttribute(Value="ReplyTo_32")]
		ReplyTo = 32U,
	}
}
