using System.Security;
using System.Security.Cryptography.X509Certificates;

namespace NormeTra.UaBase
{
	/// <summary>
	/// The delegate to handle untrusted certificate events.
	/// </summary>
	public delegate void UntrustedCertificateEventHandler(object sender, UntrustedCertificateEventArgs e);
}
