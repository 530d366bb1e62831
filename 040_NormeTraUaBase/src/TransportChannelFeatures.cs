using System;
using System.Xml.Serialization;

namespace NormeTra.UaBase
{
	/// <summary>
	/// The features which are supported by the channel implementation.
	/// </summary>
	[Flags]
	public enum TransportChannelFeatures
	{
		/// <summary>
		/// No features are supported.
		/// </summary>
		None              = 0,

		/// <summary>
		/// The channel can be opened.
		/// </summary>
		Open              = 1 << 0,

		/// <summary>
		/// The type can begin opening.
		/// </summary>
		BeginOpen         = 1 << 1,

		/// <summary>
		/// The channel can be reopened if the connection is broken.
		/// </summary>
		Reconnect         = 1 << 2,

		/// <summary>
		/// The channel can begin reopening.
		/// </summary>
		BeginReconnect    = 1 << 3,

		/// <summary>
		/// The channel can begin closing.
		/// </summary>
		BeginClose        = 1 << 4,

		/// <summary>
		/// The channel can begin sending a request.
		/// </summary>
		BeginSendRequest  = 1 << 5,
	}
}
