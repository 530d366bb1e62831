namespace NormeTra.UaBase
{
	/// <summary>
	/// Defines constants for the well known Uri schemes.
	/// </summary>
	public static class UriScheme
	{
		/// <summary>
		/// The Uri scheme for an .NET HTTP Endpoint.
		/// </summary>
		public const string Http = "http";

		/// <summary>
		/// The Uri scheme for an OPC UA TCP Endpoint.
		/// </summary>
		public const string OpcTcp = "opc.tcp";

		/// <summary>
		/// The Uri scheme for an .NET HTTPS Endpoint.
		/// </summary>
		public const string Https = "https";

		/// <summary>
		/// The Uri scheme for an .NET NetTcp Endpoint.
		/// </summary>
		public const string NetTcp = "net.tcp";

		/// <summary>
		/// The Uri scheme for an .NET NetPipe Endpoint.
		/// </summary>
		public const string NetPipe = "net.pipe";

		/// <summary>
		/// The special Uri scheme for a NoSecurityHttp-Endpoint.
		/// </summary>
		public const string NoSecurityHttp = "nosecurityhttp";
	}
}
