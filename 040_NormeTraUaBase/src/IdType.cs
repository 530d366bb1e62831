/*
 * Lists the kinds of node identifier, each serialized by data contract as its name joined to its
 * number.
 */
namespace NormeTra.UaBase
{
	using System;
	using System.CodeDom.Compiler;
	using System.Runtime.Serialization;
	
	
	[DataContractAttribute(Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public enum IdType : int {
		
		/// <summary>
		/// Serialized as Numeric_0, not as the member name.
		/// </summary>
		[EnumMemberAttribute(Value="Numeric_0")]
		Numeric = 0,
		
		[EnumMemberAttribute(Value="String_1")]
		String = 1,
		
		[EnumMemberAttribute(Value="Guid_2")]
		Guid = 2,
		
		[EnumMemberAttribute(Value="Opaque_3")]
		Opaque = 3,
	}
}
