namespace NormeTra.UaBase
{
 	using System;

	/// <summary>
	/// Defines a callback that a channel listener must support.
	/// </summary>
	public interface ITransportListenerCallback
	{
		/// <summary>
		/// The channel id lets the callback tell apart requests from different connections on the
		/// same endpoint.
		/// </summary>
		IAsyncResult BeginProcessRequest(
			string channeId,
			EndpointDescription endpointDescription,
			IServiceRequest request,  
			AsyncCallback callback,
			object callbackData);
			
		/// <summary>
		/// Each result passed here must come from a matching BeginProcessRequest call.
		/// </summary>
		IServiceResponse EndProcessRequest(
			IAsyncResult result);
	}
}
