using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	/// <summary>
	/// The timestamps which are returned with a value.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public enum TimestampsToReturn
	{
		/// <summary>Source</summary>
		[EnumMember(Value = "Source_0")]
		Source = 0,

		/// <summary>Server</summary>
		[EnumMember(Value = "Server_1")]
		Server = 1,

		/// <summary>Both</summary>
		[EnumMember(Value = "Both_2")]
		Both = 2,

		/// <summary>Neither</summary>
		[EnumMember(Value = "Neither_3")]
		Neither = 3,

		/// <summary>Invalid</summary>
		[EnumMember(Value = "Invalid_4")]
		Invalid = 4,
	}

	/// <summary>
	/// Masks to indicate which parts of a trust list are specified.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public enum TrustListMasks
	{
		/// <summary>None</summary>
		[EnumMember(Value = "None_0")]
		None = 0,

		/// <summary>TrustedCertificates</summary>
		[EnumMember(Value = "TrustedCertificates_1")]
		TrustedCertificates = 1,

		/// <summary>TrustedCrls</summary>
		[EnumMember(Value = "TrustedCrls_2")]
		TrustedCrls = 2,

		/// <summary>IssuerCertificates</summary>
		[EnumMember(Value = "IssuerCertificates_4")]
		IssuerCertificates = 4,

		/// <summary>IssuerCrls</summary>
		[EnumMember(Value = "IssuerCrls_8")]
		IssuerCrls = 8,

		/// <summary>All</summary>
		[EnumMember(Value = "All_15")]
		All = 15,
	}

	/// <summary>
	/// The types of user identity tokens.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public enum UserTokenType
	{
		/// <summary>Anonymous</summary>
		[EnumMember(Value = "Anonymous_0")]
		Anonymous = 0,

		/// <summary>UserName</summary>
		[EnumMember(Value = "UserName_1")]
		UserName = 1,

		/// <summary>Certificate</summary>
		[EnumMember(Value = "Certificate_2")]
		Certificate = 2,

		/// <summary>IssuedToken</summary>
		[EnumMember(Value = "IssuedToken_3")]
		IssuedToken = 3,
	}
}
