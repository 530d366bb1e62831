using System;
using System.Net.Sockets;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	/// <summary>
	/// Masks to indicate which properties are specified in the UadpNetworkMessage.
	/// </summary>
	[Flags]
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public enum UadpNetworkMessageContentMask : uint
	{
		/// <summary>None</summary>
		[EnumMember(Value = "None_0")]
		None = 0,

		/// <summary>PublisherId</summary>
		[EnumMember(Value = "PublisherId_1")]
		PublisherId = 0x1,

		/// <summary>GroupHeader</summary>
		[EnumMember(Value = "GroupHeader_2")]
		GroupHeader = 0x2,

		/// <summary>WriterGroupId</summary>
		[EnumMember(Value = "WriterGroupId_4")]
		WriterGroupId = 0x4,

		/// <summary>GroupVersion</summary>
		[EnumMember(Value = "GroupVersion_8")]
		GroupVersion = 0x8,

		/// <summary>NetworkMessageNumber</summary>
		[EnumMember(Value = "NetworkMessageNumber_16")]
		NetworkMessageNumber = 0x10,

		/// <summary>SequenceNumber</summary>
		[EnumMember(Value = "SequenceNumber_32")]
		SequenceNumber = 0x20,


		/// <summary>PayloadHeader</summary>
		[EnumMember(Value = "PayloadHeader_64")]
		PayloadHeader = 0x40,

		/// <summary>Timestamp</summary>
		[EnumMember(Value = "Timestamp_128")]
		Timestamp = 0x80,

		/// <summary>Picoseconds</summary>
		[EnumMember(Value = "Picoseconds_256")]
		Picoseconds = 0x100,

		/// <summary>DataSetClassId</summary>
		[EnumMember(Value = "DataSetClassId_512")]
		DataSetClassId = 0x200,

		/// <summary>PromotedFields</summary>
		[EnumMember(Value = "PromotedFields_1024")]
		PromotedFields = 0x400,
	}

	/// <summary>
	/// Masks to indicate which properties are specified in the UadpDataSetMessage.
	/// </summary>
	[Flags]
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public enum UadpDataSetMessageContentMask : uint
	{
		/// <summary>None</summary>
		[EnumMember(Value = "None_0")]
		None = 0,

		/// <summary>Timestamp</summary>
		[EnumMember(Value = "Timestamp_1")]
		Timestamp = 0x1,

		/// <summary>PicoSeconds</summary>
		[EnumMember(Value = "PicoSeconds_2")]
		PicoSeconds = 0x2,

		/// <summary>Status</summary>
		[EnumMember(Value = "Status_4")]
		Status = 0x4,

		/// <summary>MajorVersion</summary>
		[EnumMember(Value = "MajorVersion_8")]
		MajorVersion = 0x8,

		/// <summary>MinorVersion</summary>
		[EnumMember(Value = "MinorVersion_16")]
		MinorVersion = 0x10,

		/// <summary>SequenceNumber</summary>
		[EnumMember(Value = "SequenceNumber_32")]
		SequenceNumber = 0x20,
	}
}
