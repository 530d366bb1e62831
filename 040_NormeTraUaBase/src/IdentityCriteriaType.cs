/*
 * Lists the criteria by which an identity can be matched, as data-contract enum values numbered
 * from one.
 */
namespace NormeTra.UaBase
{
	using System.CodeDom.Compiler;
	using System.Runtime.Serialization;
	
	
	[DataContractAttribute(Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public enum IdentityCriteriaType : int {
		
		/// <summary>
		/// No member has value zero, so a default-initialized field holds an unnamed value.
		/// </summary>
		[EnumMemberAttribute(Value="UserName_1")]
		UserName = 1,
		
		[EnumMemberAttribute(Value="Thumbprint_2")]
		Thumbprint = 2,
		
		[EnumMemberAttribute(Value="Role_3")]
		Role = 3,
		
		[EnumMemberAttribute(Value="GroupId_4")]
		GroupId = 4,
		
		[EnumMemberAttribute(Value="Anonymous_5")]
		Anonymous = 5,
		
		[EnumMemberAttribute(Value="AuthenticatedUser_6")]
		AuthenticatedUser = 6,
	}
}
