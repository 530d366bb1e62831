using System;
using System.Security;
using System.Net.Sockets;

namespace NormeTra.UaBase
{
	/// <summary>
	/// The delegate by which TCP Server Channel finishes a request.
	/// </summary>
	/// <param name="channel">The server channel.</param>
	/// <param name="requestId">The internal request identifier.</param>
	/// <param name="request">The request to be finished.</param>
	public delegate void TcpChannelRequestEventHandler(TcpServerChannel channel, uint requestId, IServiceRequest request);

	/// <summary>
	/// The delegate by which TCP Message Server Sockets get the events.
	/// </summary>
	/// <param name="socket">The TCP Message Server Socket.</param>
	/// <param name="messageChunk">The received message chunk.</param>
	public delegate void TcpMessageReceivedEventHandler (TcpMessageSocket socket, ArraySegment<byte> messageChunk);

	/// <summary>
	/// The delegate by which TCP Message Server Sockets get the events.
	/// </summary>
	/// <param name="socket">The TCP Message Server Socket.</param>
	/// <param name="error">The error. UaSuccess if there was no error.</param>
	public delegate void TcpMessageErrorEventHandler (TcpMessageSocket socket, Diagnostics error);


	/// <summary>
	/// The possible states of the connection to UA endpoint.
	/// </summary>
	public enum TcpChannelState
	{
		/// <summary>
		/// The connection is closed.
		/// </summary>
		Closed = 0,

		/// <summary>
		/// The connection is closing.
		/// </summary>
		Closing = 1,

		/// <summary>
		/// The connection is connecting.
		/// </summary>
		Connecting = 2,

		/// <summary>
		/// The channel is opening.
		/// </summary>
		Opening = 3,

		/// <summary>
		/// The connection is open.
		/// </summary>
		Open = 4,

		/// <summary	>
		/// The channel is faulted and needs to be reopened.
		/// </summary>
		Faulted = 5,
	}

	/// <summary>
	/// The delegate by which transport channels give state change notifications.
	/// </summary>
	/// <param name="channel">The channel posting the notification.</param>
	/// <param name="state">The state of the channel.</param>
	/// <param name="error">The error. Null if there was no error.</param>
	public delegate void TcpChannelStateEventHandler(
		TcpChannel channel,
		TcpChannelState state,
		Diagnostics error
	);
}
