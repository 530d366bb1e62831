/*
 * Lists how messages are secured: not at all, signed, or signed and encrypted.
 */
namespace NormeTra.UaBase
{
	using System.CodeDom.Compiler;
	using System.Runtime.Serialization;

	[DataContractAttribute(Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public enum MessageSecurityMode : int {
		
		/// <summary>
		/// Zero is Invalid, so an unset value never reads as None.
		/// </summary>
		[EnumMemberAttribute(Value="Invalid_0")]
		Invalid = 0,
		
		[EnumMemberAttribute(Value="None_1")]
		None = 1,
		
		[EnumMemberAttribute(Value="Sign_2")]
		Sign = 2,
		
		[EnumMemberAttribute(Value="SignAndEncrypt_3")]
		SignAndEncrypt = 3,
	}
}
