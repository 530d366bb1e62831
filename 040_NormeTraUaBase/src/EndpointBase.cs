using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;

namespace NormeTra.UaBase
{
    /// <summary>
    /// The endpoint of a server that the transports hand their requests to: it schedules each
    /// request on the server and completes it with the response of the service it names.
    /// </summary>
    public abstract class EndpointBase : ITransportListenerCallback, IServiceHostBase
    {
        protected EndpointBase(IServerBase server)
        {
            if (server == null) throw new ArgumentNullException("server");
            m_server = server;
        }

        public IServerBase Server { get { return m_server; } }

        public IAsyncResult BeginProcessRequest(string channeId, EndpointDescription endpointDescription, IServiceRequest request, AsyncCallback callback, object callbackData)
        {
            IncomingRequest incoming = new IncomingRequest(this, new SecureChannelContext(channeId, endpointDescription, RequestEncoding.Binary), request, callback, callbackData);
            m_server.ScheduleIncomingRequest(incoming);
            return incoming;
        }

        public IServiceResponse EndProcessRequest(IAsyncResult result)
        {
            IncomingRequest incoming = (IncomingRequest)result;
            incoming.AsyncWaitHandle.WaitOne();
            if (StatusCode.IsBad(incoming.Error)) throw new StatusException(incoming.Error);
            return incoming.Response;
        }

        /// <summary>Carries out the service that the request names and returns its response.</summary>
        protected abstract IServiceResponse ProcessRequest(IServiceRequest request);

        /// <summary>
        /// A request in the server's queue: CallSynchronously runs the service, OperationCompleted
        /// hands the response (or the error) back to the transport.
        /// </summary>
        private class IncomingRequest : IEndpointIncomingRequest, IAsyncResult
        {
            public IncomingRequest(EndpointBase endpoint, SecureChannelContext context, IServiceRequest request, AsyncCallback callback, object state)
            {
                m_endpoint = endpoint;
                SecureChannelContext = context;
                Request = request;
                m_callback = callback;
                AsyncState = state;
            }

            public IServiceRequest Request { get; private set; }

            public IServiceResponse Response { get; set; }

            public SecureChannelContext SecureChannelContext { get; private set; }

            public StatusCode Error { get; private set; }

            public void CallSynchronously()
            {
                try
                {
                    OperationCompleted(m_endpoint.ProcessRequest(Request), StatusCodes.Good);
                }
                catch (Exception e)
                {
                    OperationCompleted(null, new StatusCode(e));
                }
            }

            public void OperationCompleted(IServiceResponse response, StatusCode error)
            {
                Response = response;
                Error = error;
                IsCompleted = true;
                m_done.Set();
                if (m_callback != null) m_callback(this);
            }

            public object AsyncState { get; private set; }

            public WaitHandle AsyncWaitHandle { get { return m_done; } }

            public bool CompletedSynchronously { get { return false; } }

            public bool IsCompleted { get; private set; }

            private readonly EndpointBase m_endpoint;
            private readonly AsyncCallback m_callback;
            private readonly ManualResetEvent m_done = new ManualResetEvent(false);
        }

        private readonly IServerBase m_server;
    }

    /// <summary>
    /// The service contract of the SOAP endpoints: one operation that carries an encoded request.
    /// </summary>
    [ServiceContract(Namespace = Namespaces.OpcUaXsd)]
    public interface ISessionEndpoint
    {
        [OperationContract(Action = Namespaces.OpcUaXsd + "/InvokeService", ReplyAction = Namespaces.OpcUaXsd + "/InvokeServiceResponse")]
        InvokeServiceResponseMessage InvokeService(InvokeServiceMessage request);
    }

    /// <summary>
    /// The session endpoint of a server. The folder holds none of the session services, so every
    /// request is answered with BadServiceUnsupported.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class SessionEndpoint : EndpointBase, ISessionEndpoint
    {
        public SessionEndpoint(ServerBase server) : base(server)
        {
        }

        protected override IServiceResponse ProcessRequest(IServiceRequest request)
        {
            throw new StatusException(StatusCodes.BadServiceUnsupported, "The server does not support the {0} service.", request != null ? request.GetType().Name : "(null)");
        }

        public InvokeServiceResponseMessage InvokeService(InvokeServiceMessage request)
        {
            throw new FaultException(new StatusCode(StatusCodes.BadServiceUnsupported).ToString());
        }
    }

    /// <summary>
    /// A WCF service host for the SOAP/HTTP endpoints of a server.
    /// </summary>
    public class ServiceHost : System.ServiceModel.ServiceHost
    {
        public ServiceHost(ServerBase server, Type serviceType, params Uri[] addresses) : base(new SessionEndpoint(server), addresses)
        {
            m_server = server;
        }

        public ServerBase Server { get { return m_server; } }

        /// <summary>Adds the endpoint with the binding of its transport profile.</summary>
        public void InitializeSinglePolicy(Type contract, ApplicationInstance application, EndpointDescription endpoint)
        {
            Binding binding = endpoint.EndpointUrl.StartsWith("https", StringComparison.OrdinalIgnoreCase)
                ? (Binding)new BasicHttpBinding(BasicHttpSecurityMode.Transport)
                : new BasicHttpBinding(BasicHttpSecurityMode.None);
            AddServiceEndpoint(contract, binding, endpoint.EndpointUrl);
        }

        private readonly ServerBase m_server;
    }
}
