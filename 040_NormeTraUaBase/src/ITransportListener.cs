namespace NormeTra.UaBase
{
	using System;
	
	/// <summary>
	/// Defines the interface for a transport listener.
	/// </summary>
	public interface ITransportListener : IDisposable
	{
		/// <summary>
		/// Opens the listener and starting listening for connections (and requests).
		/// </summary>
		/// <param name="baseAddress">The base address.</param>
		/// <param name="settings">The settings.</param>
		/// <param name="callback">The callback.</param>
		void Open(
			Uri baseAddress,
			TransportListenerSettings settings,
			ITransportListenerCallback callback);

		/// <summary>
		/// Closes the listener and stops accepting new requests.
		/// </summary>
		void Close();
	}
}
