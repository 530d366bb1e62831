using System;
using System.Collections.Generic;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using NormeTra.UaSchema;

namespace NormeTra.UaBase
{
    /// <summary>
    /// The secure channel that a request arrived on; set for the thread that dispatches it.
    /// </summary>
    public class SecureChannelContext
    {
        public SecureChannelContext(string secureChannelId, EndpointDescription endpointDescription, RequestEncoding messageEncoding)
        {
            SecureChannelId = secureChannelId;
            EndpointDescription = endpointDescription;
            MessageEncoding = messageEncoding;
        }

        public string SecureChannelId { get; private set; }

        public EndpointDescription EndpointDescription { get; private set; }

        public RequestEncoding MessageEncoding { get; private set; }

        /// <summary>The context of the request that the current thread is dispatching.</summary>
        public static SecureChannelContext Current
        {
            get { return s_current; }
            set { s_current = value; }
        }

        [ThreadStatic]
        private static SecureChannelContext s_current;
    }

    /// <summary>
    /// What a transport listener needs: the endpoints it serves, their settings, the server's
    /// certificate and the types it can decode.
    /// </summary>
    public class TransportListenerSettings
    {
        public EndpointDescriptionCollection Descriptions { get; set; }

        public EndpointConfiguration Configuration { get; set; }

        public CertificateValidator CertificateValidator { get; set; }

        public NamespaceTable NamespaceUris { get; set; }

        public EncodeableFactory Factory { get; set; }

        public X509Certificate2 ServerCertificate { get; set; }

        public X509Certificate2[] ServerCertificateChain { get; set; }
    }

    /// <summary>
    /// What a client transport channel needs: the endpoint, its settings, the certificates and the
    /// types it can decode.
    /// </summary>
    public class TransportChannelSettings
    {
        public EndpointDescription Description { get; set; }

        public EndpointConfiguration Configuration { get; set; }

        public X509Certificate2 ClientCertificate { get; set; }

        public X509Certificate2 ServerCertificate { get; set; }

        public CertificateValidator CertificateValidator { get; set; }

        public NamespaceTable NamespaceUris { get; set; }

        public EncodeableFactory Factory { get; set; }
    }

    /// <summary>
    /// A certificate that is not trusted; the handler sets Accept to let it pass.
    /// </summary>
    public class UntrustedCertificateEventArgs : EventArgs
    {
        public UntrustedCertificateEventArgs(ICertificate certificate)
        {
            Certificate = certificate;
        }

        public ICertificate Certificate { get; private set; }

        public bool Accept { get; set; }
    }
}
