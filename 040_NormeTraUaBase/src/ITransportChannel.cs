namespace NormeTra.UaBase
{
	using System;
	using NormeTra.UaSchema;

	/// <summary>
	/// Defines the interface for a transport channel.
	/// </summary>
	public interface ITransportChannel : IDisposable
	{
		/// <summary>
		/// The description the endpoint that is serviced by the communication channel.
		/// </summary>
		EndpointDescription EndpointDescription
		{
			// Implementations expose the endpoint the channel was initialized for, so the value is
			// only meaningful after Initialize has run.
			get;
		}

		/// <summary>
		/// The configuration used to create the transport channel.
		/// </summary>
		EndpointConfiguration EndpointConfiguration 
		{ 
			// The configuration comes from the settings passed to Initialize and is read-only
			// through this interface.
			get; 
		}
		
		/// <summary>
		/// The context to use when decoding messages.
		/// </summary>
		MessageContext MessageContext 
		{ 
			// Decoding uses this context, so responses decoded after a context change may resolve
			// types differently.
			get; 
		}

		/// <summary>
		/// The default timeout to use for service requests (in milliseconds). Negitive or zero values mean the transport layer default is used if it has one..
		/// </summary>
		int OperationTimeout
		{
			// Values of zero or below select the transport layer default where one exists, so
			// callers cannot use zero to mean no wait.
			get;
			set;
		}

		/// <summary>
		/// Initializes the transport channel.
		/// </summary>
		/// <param name="url">The url that the channel connects to.</param>
		/// <param name="settings">The settings to use when opening the channel.</param>
		void Initialize(Uri url, TransportChannelSettings settings);

		/// <summary>
		/// Sends the request and waits for a response.
		/// </summary>
		/// <param name="request">The service request to send.</param>
		/// <returns>The service request response.</returns>
		IServiceResponse SendRequest(IServiceRequest request);

		/// <summary>
		/// Initiates an async request.
		/// </summary>
		/// <param name="request">The request.</param>
		/// <param name="callback">The block to invoke when the operation completes.</param>
		/// <param name="callbackData">Any callback data.</param>
		/// <returns>The result of the operation.</returns>
		/// <exception cref="ServiceResultException">Thrown if any async error occurs.</exception>
		IAsyncResult BeginSendRequest(IServiceRequest request, AsyncCallback callback, object callbackData);

		/// <summary>
		/// Completes the operation started by the asynchronous request, returning 
		/// the result provided by the server.
		/// </summary>
		/// <param name="result">The result of the asynchronous start operation.</param>
		/// <returns>The result from the server.</returns>
		/// <exception cref="ServiceResultException">Thrown if any async error occurs.</exception>
		IServiceResponse EndSendRequest(IAsyncResult result);

		/// <summary>
		/// Closes the channel and releases all resources.
		/// </summary>
		void Close();
	}
}
