using System;
using System.Collections.Generic;
using NormeTra.UaSchema;

namespace NormeTra.UaBase
{
    /// <summary>
    /// The configuration of an application as the host sets it up: its names, its certificate and
    /// certificate stores, its endpoints and the extensions of its configuration file.
    /// </summary>
    public class ApplicationInstance
    {
        public ApplicationInstance()
        {
            Endpoints = new EndpointDescriptionCollection();
            DefaultEndpointConfiguration = new EndpointConfiguration();
            NamespaceUris = new NamespaceTable();
            m_extensions = new List<object>();
        }

        public string ApplicationName { get; set; }

        public string ApplicationUri { get; set; }

        public string ProductUri { get; set; }

        /// <summary>The namespaces of the server's address space (index 0 is the UA namespace).</summary>
        public NamespaceTable NamespaceUris { get; set; }

        public ICertificate ApplicationCertificate { get; set; }

        public ICertificateStore TrustedStore { get; set; }

        public ICertificateStore IssuerStore { get; set; }

        public ICertificateStore RejectedStore { get; set; }

        public CertificateValidator CertificateValidator { get; set; }

        /// <summary>The endpoint settings used where an endpoint has none of its own.</summary>
        public EndpointConfiguration DefaultEndpointConfiguration { get; set; }

        public EndpointDescriptionCollection Endpoints { get; set; }

        /// <summary>A thread pool the application owns; null lets the server create its own.</summary>
        public ApplicationThreadPool ThreadPool { get; set; }

        /// <summary>Returns the message context of the server: its namespaces and the known types.</summary>
        public MessageContext GetServerMessageContext()
        {
            return new MessageContext() { NamespaceUris = NamespaceUris, Factory = EncodeableFactory.GlobalFactory };
        }

        /// <summary>Records whether an endpoint could be opened.</summary>
        public void SetEndpointStatus(EndpointDescription endpoint, StatusCode status)
        {
            lock (m_status) m_status[endpoint] = status;
        }

        /// <summary>The status recorded for an endpoint; BadNoData if none was.</summary>
        public StatusCode GetEndpointStatus(EndpointDescription endpoint)
        {
            StatusCode status;
            lock (m_status) return m_status.TryGetValue(endpoint, out status) ? status : new StatusCode(StatusCodes.BadNoData);
        }

        /// <summary>Adds an extension of the configuration (e.g. ThreadPoolSettings).</summary>
        public void AddConfigurationExtension(object extension)
        {
            m_extensions.Add(extension);
        }

        /// <summary>Returns the extension of the type; with createAlways a new one when there is none.</summary>
        public T GetConfigurationExtension<T>(bool createAlways) where T : class, new()
        {
            foreach (object extension in m_extensions)
            {
                T value = extension as T;
                if (value != null) return value;
            }

            return createAlways ? new T() : null;
        }

        private readonly List<object> m_extensions;
        private readonly Dictionary<EndpointDescription, StatusCode> m_status = new Dictionary<EndpointDescription, StatusCode>();
    }
}
