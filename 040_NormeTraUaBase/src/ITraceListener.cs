namespace NormeTra.UaBase
{
	using System;

	/// <summary>
	/// Defines the interface that all trace listeners implement.
	/// </summary>

	public interface ITraceListener : IDisposable
	{
		/// <summary>
		/// Called before the first trace message is outputted to the listener.
		/// </summary>

		/// <remarks>
		/// This method may open any resources required by the listener.
		/// </remarks>

		void Open();

		/// <summary>
		/// Outputs a trace message.
		/// </summary>
		/// <param name="entry">The trace entry.</param>

		void Output(TraceEntry entry);

		/// <summary>
		/// Called when the trace listener is no longer needed.
		/// </summary>

		void Close();
	}
}
