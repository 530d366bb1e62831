/*
 * Hosts a server's network endpoints and feeds incoming requests to a worker pool. Start stores
 * the application and its message context, builds the request thread pool, calls the
 * OnServerStarting hook, opens a WCF service host for each SOAP/HTTP endpoint and one transport
 * listener per base address for the binary TCP and HTTPS endpoints, and records each endpoint's
 * status on the application. Incoming requests pass through ScheduleIncomingRequest, which checks
 * the product license, then queues them so OnProcessRequest can call ProcessRequest on a pool
 * thread. Start, Stop and Dispose share m_hosts, m_listeners and m_threadPool. Stop closes the
 * listeners and aborts the hosts, and Dispose also releases the thread pool unless it belongs to
 * the application. Helper methods rewrite endpoint and discovery URLs with the host name the
 * client used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceProcess;
using System.Security.Cryptography.X509Certificates;
using NormeTra.UaSchema;

namespace NormeTra.UaBase
{
    /// <summary>
    /// Acts as a host for service endpoints. 
    /// </summary> 
    public class ServerBase : IServerBase, IDisposable
    {
        #region Private Fields
        /// <summary>
        /// Set by Start from the application. CreateUaTcpListener and CreateHttpsListener read its
        /// NamespaceUris and Factory, so Start must set it before InitializeServices runs.
        /// </summary>
        private MessageContext m_messageContext;
        /// <summary>
        /// Holds BadServerHalted from construction until Start completes every step. Stop replaces
        /// it with the error if OnServerStopping throws.
        /// </summary>
        private StatusCode m_serverError;
        private ApplicationInstance m_application;
        /// <summary>
        /// Replaced wholesale by InitializeServices. Stop locks on the current list instance while
        /// aborting and clearing it.
        /// </summary>
        private List<ServiceHost> m_hosts;
        /// <summary>
        /// Filled while the listeners are being created. Stop closes the listeners in place and
        /// clears the list; Dispose disposes them.
        /// </summary>
        private List<ITransportListener> m_listeners;
        /// <summary>
        /// Either borrowed from the application or created by InitializeRequestQueue. Dispose uses
        /// the owner to decide whether to dispose the pool.
        /// </summary>
        private ApplicationThreadPool m_threadPool;
        /// <summary>
        /// Read once at construction and read again on every CreateSessionRequest.
        /// ScheduleIncomingRequest checks it before queuing any request.
        /// </summary>
        private ApplicationLicense m_license;
        [System.Security.SecurityCritical]
        private ApplicationLicense m_defaultLicense = new ApplicationLicense();
        #endregion

        #region Public Methods
        /// <summary>
        /// Initializes an isntance of the object with default values.
        /// </summary>
        public ServerBase()
        {
            // Stays the reported error until Start reaches its last line, so a server whose Start
            // threw still shows BadServerHalted.
            m_serverError = new StatusCode(StatusCodes.BadServerHalted);
            m_hosts = new List<ServiceHost>();
            m_listeners = new List<ITransportListener>();

            // A null result here is allowed. ScheduleIncomingRequest then treats the server as
            // unlicensed and applies the 60-minute trial window.
            m_license = ApplicationLicenseManager.FindLicense("LICENSE_CERTIFICATE_PLACEHOLDER");
        }

        /// <summary>
        /// Releases the unmanaged resources used by the ServerHost and the managed resources.
        /// </summary>
        public void Dispose()
        {
            // Suppressing finalization is harmless because the class declares no finalizer; it
            // keeps the standard dispose pattern for subclasses that might add one.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the unmanaged resources used by the ServerHost and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">
        /// If true, the managed resources will be disposed.
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            // Every release below touches managed objects, so a call with false does nothing here.
            if (disposing)
            {
                if (m_listeners != null)
                {
                    for (int ii = 0; ii < m_listeners.Count; ii++)
                    {
                        // Each listener is disposed without being closed first. Call Stop before
                        // Dispose when listeners need a clean shutdown.
                        m_listeners[ii].Dispose();
                    }

                    m_listeners.Clear();
                }

                if (m_hosts != null)
                {
                    for (int ii = 0; ii < m_hosts.Count; ii++)
                    {
                        // Abort is used instead of Close, so disposal does not wait for in-flight
                        // WCF calls to finish.
                        m_hosts[ii].Abort();
                    }

                    m_hosts.Clear();
                }

                // The field is cleared before the pool is disposed, so ThreadPool returns null
                // afterwards and a second Dispose skips this block.
                ApplicationThreadPool threadPool = m_threadPool;
                m_threadPool = null;

                if (threadPool != null)
                {
                    // A pool taken from Application.ThreadPool belongs to the application and is
                    // left running. Only a pool built by InitializeRequestQueue is disposed. The
                    // null check on Application covers a server that was never started.
                    if (Application == null || !Object.ReferenceEquals(threadPool, Application.ThreadPool))
                    {
                        threadPool.Dispose();
                    }
                }
            }
        }
        #endregion

        #region IApplicationHost Members

        /// <summary>
        /// Gets the Application instance.
        /// </summary>
        /// <value>The application.</value>
        public ApplicationInstance Application => m_application;

        /// <summary>
        /// Gets the message context.
        /// </summary>
        /// <value>The message context.</value>
        public MessageContext MessageContext => m_messageContext;

        /// <summary>
        /// Gets the thread pool.
        /// </summary>
        /// <value>The thread pool.</value>
        public ApplicationThreadPool ThreadPool => m_threadPool;

        /// <summary>
        /// The error that occurred if the server could not start.
        /// </summary>
        public StatusCode ServerError => m_serverError;


        #endregion

        #region Protected Properties
        /// <summary>
        /// Adds a request to the input queue.
        /// </summary>
        /// <param name="request">The request.</param>
        public void ScheduleIncomingRequest(IEndpointIncomingRequest request)
        {
            // The license is read again and checked only when a session is created, so a license
            // that changes while the process runs takes effect at the next CreateSessionRequest.
            // Other requests reuse the last result.
            if (request.Request is CreateSessionRequest)
            {
                m_license = ApplicationLicenseManager.FindLicense("LICENSE_CERTIFICATE_PLACEHOLDER");

                // check if the license is enabled for server side usage.
                if (m_license != null && !m_license.ServerSDK)
                {
                    // Throwing here stops the request before it is dispatched. The exception goes
                    // back to the caller of ScheduleIncomingRequest instead of being reported as a
                    // service fault.
                    throw new ApplicationLicenseException("License is not enabled for server side SDK.");
                }

                if (m_license != null && !String.IsNullOrEmpty(m_license.ProductUriServer))
                {
                    // A license restricted to one product URI only accepts an exact,
                    // case-sensitive match with the application's ProductUri. An empty
                    // ProductUriServer places no restriction.
                    if (m_license.ProductUriServer != this.Application.ProductUri)
                    {
                        throw new ApplicationLicenseException("License is restricted to the Product URI '" + m_license.ProductUriServer + "'.");
                    }
                }
            }

            // The && binds tighter than the ||, so this reads: no license, or a trial license, or
            // an expiry date that is set (not MinValue) and already past. A license with
            // ExpiryDate equal to DateTime.MinValue never expires.
            if (m_license == null || m_license.IsTrial || m_license.ExpiryDate != DateTime.MinValue && m_license.ExpiryDate < DateTime.UtcNow)
            {
                using (System.Diagnostics.Process p = System.Diagnostics.Process.GetCurrentProcess())
                {
                    DateTime startTime = p.StartTime;

                    // Time is counted from process start. For example, if the process started at
                    // 08:00 UTC, requests are accepted until 09:00 UTC and every request after
                    // that throws. Restarting the process resets the window.
                    if (startTime.ToUniversalTime().AddMinutes(60) < DateTime.UtcNow)
                    {
                        // Exactly one reason is appended: no license, a trial license, or an
                        // expired license. The last case adds a leading space, so its message
                        // contains a double space.
                        string msg = "Time trial has ended ";

                        if (m_license == null)
                        {
                            msg += "(No license found).";
                        }
                        else if (m_license.IsTrial)
                        {
                            msg += "(Trial licese added).";
                        }
                        else
                        {
                            msg += " (License expired).";
                        }

                        throw new ApplicationLicenseException(msg);
                    }
                }
            }

            try
            {
                // The channel context is made current only while the request is handed to
                // DispatchRequest. The finally block clears it even when dispatch throws.
                SecureChannelContext.Current = request.SecureChannelContext;
                // By default DispatchRequest only queues the request, so the handler may run after
                // the context has been cleared. Processing that needs the channel should take it
                // from the request itself.
                DispatchRequest((IEndpointIncomingRequest)request);
            }
            finally
            {
                SecureChannelContext.Current = null;
            }
        }

        /// <summary>
        /// Gets the local license.
        /// </summary>
        /// <returns></returns>
        public ApplicationLicense GetProductLicense()
        {
            // Reads the license store on every call and does not update m_license, so the answer
            // can differ from the license ScheduleIncomingRequest last checked.
            return ApplicationLicenseManager.FindLicense("LICENSE_CERTIFICATE_PLACEHOLDER");
        }

        /// <summary>
        /// Initializes the service host.
        /// </summary>
        /// <param name="application">The application.</param>
        public virtual void Start(ApplicationInstance application)
        {
            if (TraceBase<TraceStackModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceStackModuleInfo>.InterfaceCall("=> ServerBase.Start", new object[] { });
            }

            try
            {


                // Both argument checks run before any field is assigned, so a failed Start leaves
                // the previous application, context and pool untouched.
                if (application == null) throw new ArgumentNullException(nameof(application));
                if (application.Endpoints == null || application.Endpoints.Count == 0) throw new ArgumentException("Server configuration does not have any endpoints defined.", nameof(application));

                m_application = application;
                // Must come before InitializeServices because the listener factories read
                // NamespaceUris and Factory from this context.
                m_messageContext = application.GetServerMessageContext();

                // The pool must exist before InitializeServices because each TCP listener is built
                // with m_threadPool.
                InitializeRequestQueue(application);

                OnServerStarting(application);

                // A failure on one endpoint is recorded through SetEndpointStatus and does not
                // throw. Start can therefore succeed while some endpoints failed to open; check
                // the statuses on the application.
                InitializeServices(application);

                StartApplication(application);

                // Reached only if no step above threw. Any exception leaves the halted status in
                // place and propagates to the caller after the exit trace in the finally block.
                m_serverError = StatusCodes.Good;
            }
            finally
            {
                if (TraceBase<TraceStackModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceStackModuleInfo>.InterfaceCall("<= ServerBase.Start", new object[] { });
                }
            }
        }

        /// <summary>
        /// Closes all of the listeners and the dispatcher.
        /// </summary>
        public virtual void Stop()
        {
            if (TraceBase<TraceStackModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceStackModuleInfo>.InterfaceCall("=> ServerBase.Stop", new object[] { });
            }

            try
            {
                try
                {
                    // A failure in the subclass hook is kept in ServerError and shutdown
                    // continues, so listeners and hosts are still released.
                    OnServerStopping();
                }
                catch (Exception e)
                {
                    m_serverError = new StatusCode(e);
                }

                // The local copy means a Dispose running at the same time, which clears the
                // field's list, cannot swap the list out during the loop. Both paths still share
                // the same list object.
                List<ITransportListener> listeners = m_listeners;

                if (listeners != null)
                {
                    for (int ii = 0; ii < listeners.Count; ii++)
                    {
                        try
                        {
                            // Each close is guarded on its own, so one failing listener is logged
                            // and the rest are still closed.
                            listeners[ii].Close();
                        }
                        catch (Exception e)
                        {
                            TraceBase<TraceStackModuleInfo>.Error(e, "Unexpected error closing a listener. {0}", listeners[ii].GetType().FullName);
                        }
                    }

                    listeners.Clear();
                }

                lock (m_hosts)
                {
                    foreach (ServiceHost host in m_hosts)
                    {
                        // Only hosts in the Opened state are aborted. Hosts that failed to open or
                        // are already faulted are dropped from the list as they are.
                        if (host.State == CommunicationState.Opened)
                        {
                            host.Abort();
                        }
                    }

                    m_hosts.Clear();
                }
            }
            finally
            {
                if (TraceBase<TraceStackModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceStackModuleInfo>.InterfaceCall("<= ServerBase.Stop", new object[] { });
                }
            }
        }

        /// <summary>
        /// Initializes the request queue.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        protected void InitializeRequestQueue(ApplicationInstance configuration)
        {
            // An application-supplied pool wins and none of the settings below are read. Such a
            // pool is not disposed by this class.
            if (configuration.ThreadPool != null)
            {
                m_threadPool = configuration.ThreadPool;
                return;
            }

            // The defaults apply when no ThreadPoolSettings extension exists or a setting is 0.
            uint minThreads = 10;
            uint maxRequests = 50000;

            ThreadPoolSettings settings = configuration.GetConfigurationExtension<ThreadPoolSettings>(true);

            if (settings != null)
            {
                // A non-zero setting is raised to a floor. For example, MinThreadCount 4 becomes
                // Max(4, 10) = 10, and MaxRequestCount 50 becomes 100. A setting of 0 keeps the
                // defaults of 10 and 50000.
                minThreads = (settings.MinThreadCount != 0) ? Math.Max(settings.MinThreadCount, 10) : minThreads;
                maxRequests = (settings.MaxRequestCount != 0) ? Math.Max(settings.MaxRequestCount, 100) : maxRequests;
            }

            // Applies the floor of 100 whatever the source of the value.
            maxRequests = Math.Max(maxRequests, 100);

            if (m_threadPool != null)
            {
                // A second Start without Dispose would otherwise leave the earlier pool running.
                m_threadPool.Dispose();
            }

            m_threadPool = new ApplicationThreadPool((int)minThreads, (int)maxRequests);
            m_threadPool.PoolName = configuration.ApplicationName;
        }

        /// <summary>
        /// Invokes the specified callback in a thread pool thread.
        /// </summary>
        public void RunInThreadPool(ThreadPoolEventHandler callback, object request)
        {
            // Needs a started server: before Start or after Dispose, m_threadPool is null.
            m_threadPool.Queue(request, callback);
        }
        #endregion

        #region Protected Members
        /// <summary>
        /// Gets the list of WCF ServiceHosts.
        /// </summary>
        /// <value>The WCF ServiceHosts.</value>
        protected IEnumerable<ServiceHost> WcfServiceHosts => m_hosts;

        /// <summary>
        /// Gets the transport listeners.
        /// </summary>
        /// <value>The transport listeners.</value>
        protected IEnumerable<ITransportListener> TransportListeners => m_listeners;

        /// <summary>
        /// Dispatches the incoming request to the target endpoint (where it is queued for async processing).
        /// </summary>
        /// <param name="request">The request.</param>
        protected virtual void DispatchRequest(IEndpointIncomingRequest request)
        {
            // The callback OnProcessRequest later runs ProcessRequest on a pool thread. Overriding
            // this method changes how requests are scheduled, not how they are processed.
            m_threadPool.Queue(request, OnProcessRequest);
        }

        /// <summary>
        /// Creates the service host.
        /// </summary>
        /// <param name="server">The server.</param>
        /// <param name="addresses">The addresses.</param>
        /// <returns></returns>
        protected virtual ServiceHost CreateServiceHost(ServerBase server, params Uri[] addresses)
        {
            // The host is always built for this instance and the SessionEndpoint type; the server
            // argument is not used. Subclasses override this to host another service type.
            return new ServiceHost(this, typeof(SessionEndpoint), addresses);
        }

        /// <summary>
        /// Gets the service contract.
        /// </summary>
        /// <returns></returns>
        protected virtual Type GetServiceContract()
        {
            // The contract passed to InitializeSinglePolicy for every WCF host. Overrides must
            // match the type hosted by CreateServiceHost.
            return typeof(ISessionEndpoint);
        }

        /// <summary>
        /// Gets the endpoint instance.
        /// </summary>
        /// <param name="server">The server.</param>
        /// <returns></returns>
        protected virtual EndpointBase GetEndpointInstance(ServerBase server)
        {
            // Called once per listener group, so each transport listener gets its own endpoint
            // object bound to this server.
            return new SessionEndpoint(server);
        }

        /// <summary>
        /// Creates the WCF service hosts for the service.
        /// </summary>
        protected List<ServiceHost> CreateServiceHosts(ApplicationInstance application)
        {
            List<ServiceHost> hosts = new List<ServiceHost>();

            if (application.Endpoints != null)
            {
                // Despite its name, the flag is true only for the two SOAP/HTTP transport
                // profiles. Endpoints with those profiles get a WCF host, and every other endpoint
                // is skipped here and left to the transport listeners.
                bool isIgnoredForSession = false;

                foreach (EndpointDescription endpoint in application.Endpoints)
                {
                    isIgnoredForSession = false;

                    switch (endpoint.TransportProfileUri)
                    {
                        case "http://opcfoundation.org/UA-Profile/Transport/soaphttp-wssc-uaxml":
                        case "http://opcfoundation.org/UA-Profile/Transport/soaphttp-wssc-uaxml-uabinary":
                        {
                            isIgnoredForSession = true;
                            break;
                        }
                    }

                    if (!isIgnoredForSession)
                    {
                        continue;
                    }

                    // One host per matching endpoint, even when several endpoints share a URL.
                    // This differs from the listeners, which group endpoints by base address.
                    ServiceHost host = CreateServiceHost(this, new Uri(endpoint.EndpointUrl));

                    host.InitializeSinglePolicy(GetServiceContract(), application, endpoint);

                    // The host is added before Open, so a host that failed to open is still in
                    // m_hosts. Stop skips aborting it because it is not in the Opened state.
                    hosts.Add(host);

                    StatusCode status = StatusCodes.Good;

                    try
                    {
                        host.Open();
                    }
                    catch (Exception e)
                    {
                        status = new StatusCode(e);
                    }

                    // Reports Good or the exception's status for each endpoint, so a host that
                    // fails to open does not stop the hosts after it.
                    application.SetEndpointStatus(endpoint, status);
                }
            }

            return hosts;
        }

        /// <summary>
        /// Creates the UA TCP transport listener.
        /// </summary>
        /// <param name="application">The application.</param>
        protected ITransportListener CreateUaTcpListener(ApplicationInstance application)
        {
            // group endpoints by base address.
            Dictionary<Uri,EndpointDescriptionCollection> groups = new Dictionary<Uri,EndpointDescriptionCollection>();

            // A null Endpoints collection throws here. Start has already rejected null or empty
            // endpoint lists before this runs.
            foreach (EndpointDescription endpoint in application.Endpoints)
            {
                // Only binary TCP endpoints are handled. HTTPS and SOAP endpoints are handled by
                // CreateHttpsListener and CreateServiceHosts.
                if (endpoint.TransportProfileUri != "http://opcfoundation.org/UA-Profile/Transport/uatcp-uasc-uabinary")
                {
                    continue;
                }

                // update hostname if network interface is specified.
                UriBuilder uriBuilder = new UriBuilder(endpoint.EndpointUrl);
                EndpointConfiguration endpointConfiguration = endpoint.UserData as EndpointConfiguration;

                if (endpointConfiguration != null && !String.IsNullOrEmpty(endpointConfiguration.NetworkInterface))
                {
                    // Replacing the host with the configured network interface makes the listener
                    // bind there instead of at the advertised host. Endpoints that differ only by
                    // host but share an interface fall into one group.
                    uriBuilder.Host = endpointConfiguration.NetworkInterface;
                }

                EndpointDescriptionCollection collection = null;

                // Endpoints with the same URI, for example two security policies on one address
                // and port, share one listener. Their settings come from the first endpoint in the
                // group.
                if (!groups.TryGetValue(uriBuilder.Uri, out collection))
                {
                    groups[uriBuilder.Uri] = collection = new EndpointDescriptionCollection();
                }

                collection.Add(endpoint);
            }

            // no endpoints.
            if (groups.Count == 0)
            {
                // With no TCP endpoints nothing is opened and nothing is reported.
                return null;
            }

            // create a listener for each set of endpoints with the same base address.
            foreach (KeyValuePair<Uri,EndpointDescriptionCollection> group in groups)
            {
                // Stays Good unless building or opening this group's listener throws. The result
                // is then applied to every endpoint in the group.
                StatusCode error = StatusCodes.Good;
                EndpointDescriptionCollection endpoints = group.Value;

                try
                {
                    TransportListenerSettings settings = new TransportListenerSettings();

                    settings.Descriptions = endpoints;
                    // The default configuration is cloned so that changing MaxSecureChannelCount for one
                    // group does not change it for other groups.
                    settings.Configuration = (EndpointConfiguration)application.DefaultEndpointConfiguration.Clone();
                    settings.CertificateValidator = application.CertificateValidator;
                    settings.NamespaceUris = this.MessageContext.NamespaceUris;
                    settings.Factory = this.MessageContext.Factory;
                    
                    ICertificate serverCertificate = application.ApplicationCertificate;
                    // Only the first endpoint's per-endpoint configuration is consulted.
                    // Certificate, validator and channel limit set on later endpoints in the same
                    // group are ignored.
                    EndpointConfiguration endpointConfiguration = endpoints[0].UserData as EndpointConfiguration;

                    if (endpointConfiguration != null)
                    {
                        if (endpointConfiguration.Certificate != null)
                        {
                            serverCertificate = endpointConfiguration.Certificate;
                        }

                        // This overrides the application's validator even when the endpoint
                        // configuration's validator is null.
                        settings.CertificateValidator = endpointConfiguration.CertificateValidator;

                        if (endpointConfiguration.MaxSecureChannelCount > 0)
                        {
                            // Only a positive value overrides the default configuration's channel
                            // limit.
                            settings.Configuration.MaxSecureChannelCount = endpointConfiguration.MaxSecureChannelCount;
                        }
                    }

                    if (serverCertificate != null)
                    {
                        settings.ServerCertificate = serverCertificate.InternalCertificate;
                    }

                    // look up the certificate chain used by the application instance certificate.
                    byte[] serverCertData = endpoints[0].ServerCertificate;

                    if (serverCertData != null)
                    {
                        // Cleared first so that, when chains are disabled or cannot be loaded, the
                        // listener sends no chain.
                        settings.ServerCertificateChain = null;

                        if (endpointConfiguration == null || !endpointConfiguration.DisableIncludeChains)
                        {
                            // The bytes advertised on the first endpoint are split into their
                            // certificates. The X.509 objects are taken from each one in the order
                            // returned.
                            ICertificate[] serverCertificateChain = SecurityUtils.LoadCertificateChain(serverCertData);

                            if (serverCertificateChain != null)
                            {
                                List<X509Certificate2> chain = new List<X509Certificate2>();

                                foreach (ICertificate cert in serverCertificateChain)
                                {
                                    chain.Add(cert.InternalCertificate);
                                }

                                settings.ServerCertificateChain = chain.ToArray();
                            }
                        }
                    }

                    // create listener.
                    ITransportListener listener = new UaTcpChannelListener(m_threadPool);
                    // Uses the group's URI from the network-interface step as the bind address,
                    // not the endpoint URL as written.
                    listener.Open(group.Key, settings, GetEndpointInstance(this));
                    // The listener is added directly to m_listeners, so the method returns null
                    // and the caller's null check adds nothing more.
                    m_listeners.Add(listener);
                    
                    // endpoint ready to go.
                }
                catch (Exception e)
                {
                    // The exception ends this group only; the next group is still tried.
                    error = new StatusCode(e);
                }

                foreach (EndpointDescription endpoint in endpoints)
                {
                    // Every endpoint in the group gets the same status, including endpoints whose
                    // own configuration was never consulted.
                    application.SetEndpointStatus(endpoint, error);
                }
            }

            // Opened listeners are already in m_listeners, so returning null keeps
            // InitializeServices from adding them twice.
            return null;
        }

        /// <summary>
        /// Creates the HTTPS transport listener.
        /// </summary>
        /// <param name="application">The application.</param>
        protected ITransportListener CreateHttpsListener(ApplicationInstance application)
        {
            // group endpoints by base address.
            Dictionary<Uri,EndpointDescriptionCollection> groups = new Dictionary<Uri,EndpointDescriptionCollection>();

            foreach (EndpointDescription endpoint in application.Endpoints)
            {
                // Both HTTPS profiles, binary and SOAP/XML encoded, share one listener when they
                // share a base address.
                if (endpoint.TransportProfileUri != "http://opcfoundation.org/UA-Profile/Transport/https-uabinary" && endpoint.TransportProfileUri != "http://opcfoundation.org/UA-Profile/Transport/https-uasoapxml")
                {
                    continue;
                }

                // update hostname if network interface is specified.
                UriBuilder uriBuilder = new UriBuilder(endpoint.EndpointUrl);
                EndpointConfiguration endpointConfiguration = endpoint.UserData as EndpointConfiguration;

                if (endpointConfiguration != null && !String.IsNullOrEmpty(endpointConfiguration.NetworkInterface))
                {
                    uriBuilder.Host = endpointConfiguration.NetworkInterface;
                }

                EndpointDescriptionCollection collection = null;

                if (!groups.TryGetValue(uriBuilder.Uri, out collection))
                {
                    // Grouping follows the same rules as the TCP listener, including substitution
                    // of the network interface host.
                    groups[uriBuilder.Uri] = collection = new EndpointDescriptionCollection();
                }

                collection.Add(endpoint);
            }

            // no endpoints.
            if (groups.Count == 0)
            {
                // Skips the binding lookup below when there are no HTTPS endpoints.
                return null;
            }

            // need to find out if the certificate has been bound for https use.
            List<SslCertificateBinding> bindings = HttpAccessRule.GetSslCertificateBindings();

            // create a listener for each set of endpoints with the same base address.
            foreach (KeyValuePair<Uri,EndpointDescriptionCollection> group in groups)
            {
                StatusCode error = StatusCodes.Good;
                EndpointDescriptionCollection endpoints = group.Value;

                try
                {
                    TransportListenerSettings settings = new TransportListenerSettings();

                    settings.Descriptions = endpoints;
                    // Cloned for the same reason as in the TCP listener: a per-group channel limit
                    // must not change the shared default.
                    settings.Configuration = (EndpointConfiguration)application.DefaultEndpointConfiguration.Clone();
                    settings.CertificateValidator = application.CertificateValidator;
                    settings.NamespaceUris = this.MessageContext.NamespaceUris;
                    settings.Factory = this.MessageContext.Factory;
                    
                    ICertificate serverCertificate = application.ApplicationCertificate;
                    EndpointConfiguration endpointConfiguration = endpoints[0].UserData as EndpointConfiguration;

                    if (endpointConfiguration != null)
                    {
                        if (endpointConfiguration.Certificate != null)
                        {
                            serverCertificate = endpointConfiguration.Certificate;
                        }

                        // As in the TCP path, this replaces the application's validator, even with
                        // null.
                        settings.CertificateValidator = endpointConfiguration.CertificateValidator;

                        if (endpointConfiguration.MaxSecureChannelCount > 0)
                        {
                            settings.Configuration.MaxSecureChannelCount = endpointConfiguration.MaxSecureChannelCount;
                        }

                    }

                    if (serverCertificate != null)
                    {
                        settings.ServerCertificate = serverCertificate.InternalCertificate;
                    }

                    // look up the certificate chain used by the bound certificate.
                    byte[] serverCertData = endpoints[0].ServerCertificate;

                    if (serverCertData != null)
                    {
                        // Cleared first, so the listener sends no chain unless one loads below.
                        settings.ServerCertificateChain = null;

                        if (endpointConfiguration == null || !endpointConfiguration.DisableIncludeChains)
                        {
                            ICertificate[] serverCertificateChain = SecurityUtils.LoadCertificateChain(serverCertData);

                            if (serverCertificateChain != null)
                            {
                                List<X509Certificate2> chain = new List<X509Certificate2>();

                                foreach (ICertificate cert in serverCertificateChain)
                                {
                                    chain.Add(cert.InternalCertificate);
                                }

                                settings.ServerCertificateChain = chain.ToArray();
                            }
                        }
                    }


                    // check that the binding is valid.
                    error = HttpAccessRule.CheckForHttpsCertificate(bindings, group.Key);

                    if (error.IsGood())
                    {
                        // create listener.
                        ITransportListener listener = new UaHttpsChannelListener();
                        // The HTTPS listener is built without the thread pool, unlike the TCP
                        // listener.
                        listener.Open(group.Key, settings, GetEndpointInstance(this));
                        // Added here, like the TCP listener, so the method returns null.
                        m_listeners.Add(listener);
                    }

                    // endpoint ready to go.
                }
                catch (Exception e)
                {
                    error = new StatusCode(e);
                }

                foreach (EndpointDescription endpoint in endpoints)
                {
                    application.SetEndpointStatus(endpoint, error);
                }
            }

            return null;
        }


        /// <summary>
        /// Verifies that the specified request header is valid.
        /// </summary>
        /// <param name="requestHeader">The request header.</param>
        protected virtual void ValidateRequest(RequestHeader requestHeader)
        {
            // Only checks that a header is present. Subclasses add further checks.
            if (requestHeader == null) throw new StatusException(StatusCodes.BadRequestHeaderInvalid);
        }

        /// <summary>
        /// Creates the response header.
        /// </summary>
        /// <param name="requestHeader">The request header.</param>
        /// <param name="statusCode">The status code.</param>
        /// <returns></returns>
        protected virtual ResponseHeader CreateResponse(RequestHeader requestHeader, uint statusCode)
        {
            // A bad status turns into an exception instead of a response header, so callers only
            // get a header back for good or uncertain codes.
            if (StatusCode.IsBad(statusCode))
            {
                throw new StatusException(statusCode);
            }

            ResponseHeader responseHeader = new ResponseHeader();

            responseHeader.Timestamp = DateTime.UtcNow;
            // Echoes the client's handle so it can match the response to its request. A null
            // requestHeader throws here.
            responseHeader.RequestHandle = requestHeader.RequestHandle;

            return responseHeader;
        }

        /// <summary>
        /// Called when the server configuration is updated.
        /// </summary>
        protected virtual void OnUpdateConfiguration(ApplicationInstance configuration)
        {
        }

        /// <summary>
        /// Called when the application is starting.
        /// </summary>
        protected virtual void OnServerStarting(ApplicationInstance configuration)
        {
        }

        /// <summary>
        /// Creates the service hosts and transport listeners.
        /// </summary>
        protected virtual List<StatusCode> InitializeServices(ApplicationInstance application)
        {
            // Always returned empty. Per-endpoint results are recorded with SetEndpointStatus
            // rather than in this list.
            List<StatusCode> statusList = new List<StatusCode>();

            // create the service hosts for wcf services.
            m_hosts = this.CreateServiceHosts(application);

            // create the soap-less transport listeners.            
            ITransportListener uatcpListener = CreateUaTcpListener(application);

            if (uatcpListener != null)
            {
                // Only a non-null result is added. Both factory methods add their listeners to
                // m_listeners themselves, so the checks here add nothing further.
                m_listeners.Add(uatcpListener);
            }

            // The same local variable is reused for the HTTPS listener.
            uatcpListener = CreateHttpsListener(application);

            if (uatcpListener != null)
            {
                m_listeners.Add(uatcpListener);
            }

            return statusList;
        }

        /// <summary>
        /// Creates and starts up the application instances.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        protected virtual void StartApplication(ApplicationInstance configuration)
        {
        }

        /// <summary>
        /// Called when the server is stopping.
        /// </summary>
        protected virtual void OnServerStopping()
        {
        }

        /// <summary>
        /// Processes the request.
        /// </summary>
        /// <param name="request">The request.</param>
        protected virtual void ProcessRequest(IEndpointIncomingRequest request)
        {
                // no extra work required.          
                request.CallSynchronously();
        }

        /// <summary>
        /// Normalizes the hostname by looking up aliases.
        /// </summary>
        /// <param name="hostname">The hostname.</param>
        /// <returns></returns>
        protected string NormalizeHostname(string hostname)
        {
            // get IPHost name.
            string name = System.Net.Dns.GetHostName();

            // normalize a loop back address. e.g localhost ==> DNS Host Name.
            if (SecurityUtils.AreDomainsEqual(hostname, "localhost"))
            {
                return name.ToUpper();
            }

            System.Net.IPAddress address = null;

            // check for an IP address.
            if (System.Net.IPAddress.TryParse(hostname, out address))
            {
                // check for local loop back.
                if (System.Net.IPAddress.IsLoopback(address))
                {
                    return name.ToUpper();
                }

                // An IP address that belongs to one of this machine's interfaces is also treated
                // as local and replaced by the host name.
                foreach (System.Net.IPAddress ipaddress in System.Net.Dns.GetHostAddresses(System.Net.Dns.GetHostName()))
                {
                    // one of the local address can use an explicit IP address.
                    if (ipaddress.Equals(address))
                    {
                        return name.ToUpper();
                    }
                }

                // external addresses must be entered fully.
                return hostname.ToUpper();
            }

            // get the IPHostEntry.
            System.Net.IPHostEntry entry = System.Net.Dns.GetHostEntry(name);

            // Names that are not IP addresses are compared with the DNS aliases of this machine. A
            // match gives the host name; otherwise the input is returned uppercased.
            for (int ii = 0; ii < entry.Aliases.Length;ii++)
            {
                if (SecurityUtils.AreDomainsEqual(hostname, entry.Aliases[ii]))
                {
                    return name.ToUpper();
                }
            }

            // external hostnames must be entered fully.
            return hostname.ToUpper();
        }

        /// <summary>
        /// Gets the discovery URL by adding the appropriate suffix if needed.
        /// </summary>
        private string GetDiscoveryUrl(Uri clientUrl, string discoveryUrl)
        {
            // The URL is returned unchanged unless it equals one of the SOAP profile strings
            // exactly. In that case "/discovery" is appended when it is not already at the end.
            string url = discoveryUrl;

            switch (discoveryUrl)
            {
                case "http://opcfoundation.org/UA-Profile/Transport/soaphttp-wssc-uaxml":
                case "http://opcfoundation.org/UA-Profile/Transport/soaphttp-wssc-uaxml-uabinary":
                {
                    if (!url.EndsWith("discovery") && !url.EndsWith("discovery/"))
                    {
                        url += "/discovery";
                    }

                    break;
                }
            }

            return url;
        }

        
        /// <summary>
        /// Gets the application description to return to the client.
        /// </summary>
        /// <param name="clientUrl">The client URL.</param>
        /// <param name="description">The current description.</param>
        /// <param name="applicationName">Name of the application.</param>
        /// <returns></returns>
        protected ApplicationDescription GetApplicationDescription(
            Uri clientUrl,
            ApplicationDescription description,
            LocalizedText applicationName)
        {
            // check that the client can connect with the specified profile.
            ApplicationLicenseManager.CheckProductUri(description);
            // With no client URL every discovery URL is kept. With one, the check below looks for
            // any URL with the client's scheme and port.
            bool discoveryMatchFound = true;

            if (clientUrl != null)
            {
                discoveryMatchFound = false;

                foreach (string discoveryUrl in description.DiscoveryUrls)
                {
                    if (Uri.IsWellFormedUriString(discoveryUrl, UriKind.Absolute))
                    {
                        Uri testUri = new Uri(discoveryUrl);

                        // A match needs scheme and port only; the host is not compared.
                        if (testUri.Scheme == clientUrl.Scheme && testUri.Port == clientUrl.Port)
                        {
                            discoveryMatchFound = true;
                            break;
                        }
                    }
                }
            }

            // convert hostnames if required.
            string hostname = System.Net.Dns.GetHostName().ToUpperInvariant();

            // construct new description.
            StringCollection discoveryUrls = new StringCollection();

            foreach (string discoveryUrl in description.DiscoveryUrls)
            {
                // ignore badly formed urls.
                if (!Uri.IsWellFormedUriString(discoveryUrl, UriKind.Absolute))
                {
                    continue;
                }

                UriBuilder builder = new UriBuilder(discoveryUrl);

                // ignore mismatched schemes.
                if (!discoveryMatchFound && clientUrl != null && builder.Scheme != clientUrl.Scheme)
                {
                    continue;
                }

                // replace hostname is the client supplied one.
                if (clientUrl != null)
                {
                    // A discovery URL naming this machine, either as "localhost" or as its host
                    // name in any case, is rewritten to the host the client connected to, so the
                    // client gets an address it can reach.
                    if (builder.Host == "localhost" || builder.Host.ToUpperInvariant() == hostname)
                    {
                        builder.Host = clientUrl.Host;
                    }
                }
                  
                // UriBuilder.ToString can add an explicit port, so the returned URL may not match
                // the configured text exactly.
                discoveryUrls.Add(builder.ToString());
            }

            ApplicationDescription description2 = new ApplicationDescription();

            // The description is rebuilt rather than changed, so the configured description keeps
            // its original URLs.
            description2.ApplicationName = applicationName;
            description2.ApplicationUri = description.ApplicationUri;
            description2.ApplicationType = description.ApplicationType;
            description2.ProductUri = description.ProductUri;
            description2.GatewayServerUri = description.GatewayServerUri;
            description2.DiscoveryProfileUri = description.DiscoveryProfileUri;
            description2.DiscoveryUrls = discoveryUrls;
            
            if (!LocalizedText.IsNullOrEmpty(applicationName))
            {
                description2.ApplicationName = applicationName;
            }

            return description2;
        }

        /// <summary>
        /// Gets the UA TCP endpoint descriptions to return to the client.
        /// </summary>
        protected EndpointDescriptionCollection GetEndpointDescriptions(
            Uri clientUrl,
            ApplicationDescription application)
        {
            // check if client has selected a profile.
            bool hostMatchFound = true;

            // Same scheme-and-port test as for discovery URLs, run against the configured
            // endpoints. Application must be set, so this only works after Start.
            if (clientUrl != null)
            {
                hostMatchFound = false;

                foreach (EndpointDescription endpoint in Application.Endpoints)
                {
                    if (Uri.IsWellFormedUriString(endpoint.EndpointUrl, UriKind.Absolute))
                    {
                        Uri testUri = new Uri(endpoint.EndpointUrl);

                        if (testUri.Scheme == clientUrl.Scheme && testUri.Port == clientUrl.Port)
                        {
                            hostMatchFound = true;
                            break;
                        }
                    }
                }
            }

            // convert hostnames if required.
            string hostname = System.Net.Dns.GetHostName().ToUpperInvariant();

            // construct new description.
            EndpointDescriptionCollection endpoints = new EndpointDescriptionCollection();

            foreach (EndpointDescription endpoint in Application.Endpoints)
            {
                // ignore entries with bad urls.
                if (!Uri.IsWellFormedUriString(endpoint.EndpointUrl, UriKind.Absolute))
                {
                    continue;
                }

                UriBuilder builder = new UriBuilder(endpoint.EndpointUrl);

                // ignore mismatched schemes.
                if (!hostMatchFound && clientUrl != null && builder.Scheme != clientUrl.Scheme)
                {
                    continue;
                }

                // replace hostname is the client supplied one.
                if (clientUrl != null)
                {
                    // Rewrites local host names to the client's host so the returned URLs match
                    // the address the client used.
                    if (builder.Host == "localhost" || builder.Host.ToUpperInvariant() == hostname)
                    {
                        builder.Host = clientUrl.Host;
                    }
                }

                // make a copy of the endpoint for return to client with an updated URL.
                EndpointDescription endpoint2 = new EndpointDescription();

                // Only the URL is rewritten. The other fields are assigned from the configured
                // endpoint, so reference-typed values such as the identity token list and
                // certificate bytes are the same objects, not copies.
                endpoint2.EndpointUrl = builder.ToString();
                endpoint2.SecurityLevel = endpoint.SecurityLevel;
                endpoint2.SecurityMode = endpoint.SecurityMode;
                endpoint2.SecurityPolicyUri = endpoint.SecurityPolicyUri;
                endpoint2.ServerCertificate = endpoint.ServerCertificate;
                endpoint2.TransportProfileUri = endpoint.TransportProfileUri;
                endpoint2.UserIdentityTokens = endpoint.UserIdentityTokens;
                endpoint2.Server = endpoint.Server;

                endpoints.Add(endpoint2);
            }

            return endpoints;
        }

        /// <summary>
        /// Processes the request by invoking the handler on a threadpool thread.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <param name="error">The error.</param>
        private void OnProcessRequest(object request, StatusCode error)
        {
            try
            {
                // The pool passes the queued object back, so this cast gets back the request
                // queued by DispatchRequest.
                IEndpointIncomingRequest endpointRequest = request as IEndpointIncomingRequest;

                if (StatusCode.IsBad(error))
                {
                    // A bad status from the pool means the request will not be processed. It is
                    // completed at once with BadTooManyOperations and no response, so the client
                    // is not left waiting.
                    endpointRequest.OperationCompleted(null, StatusCodes.BadTooManyOperations);
                    return;
                }

                // Exceptions from processing are caught below and only logged, so they never
                // escape onto the pool thread. The request itself is not completed on that path.
                ProcessRequest(endpointRequest);
            }
            catch (Exception e)
            {
                TraceBase<TraceStackModuleInfo>.Error(e, "Unexpected error processing incoming request.");
            }
        }
        #endregion
    }
}
