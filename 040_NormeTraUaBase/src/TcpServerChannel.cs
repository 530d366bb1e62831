using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A TCP connection that reads and writes UA TCP message chunks (Part 6, 7.1.2): a 3-byte
    /// message type, the chunk type and the chunk size, then the body.
    /// </summary>
    public class TcpMessageSocket : IDisposable
    {
        /// <summary>
        /// Three bytes of message type, one byte of chunk type and a four-byte size that counts the
        /// header as well.
        /// </summary>
        public const int HeaderSize = 8;

        public TcpMessageSocket(IMessageSink sink, Socket socket, int receiveBufferSize)
        {
            m_sink = sink;
            m_socket = socket;
            ReceiveBufferSize = receiveBufferSize;
        }

        /// <summary>The largest chunk that is read; a larger one is a receive error.</summary>
        public int ReceiveBufferSize { get; set; }

        public EndPoint RemoteEndpoint { get { return m_socket.RemoteEndPoint; } }

        /// <summary>Reads chunks on a background thread and hands each to the sink until the connection ends.</summary>
        public void Start()
        {
            Thread thread = new Thread(ReadLoop) { IsBackground = true, Name = "UA TCP " + m_socket.RemoteEndPoint };
            thread.Start();
        }

        /// <summary>Writes a whole chunk.</summary>
        public void Send(byte[] chunk)
        {
            // The lock keeps whole chunks from interleaving when the read thread and another
            // thread send at once.
            lock (m_lock) m_socket.Send(chunk);
        }

        public void Close()
        {
            // Shutdown can throw on a socket that is already closed or was never connected; that
            // is ignored so Close still runs.
            try { m_socket.Shutdown(SocketShutdown.Both); } catch (SocketException) { } catch (ObjectDisposedException) { }
            m_socket.Close();
        }

        public void Dispose() { Close(); }

        private void ReadLoop()
        {
            byte[] header = new byte[HeaderSize];

            try
            {
                // ReadFully returns false when the peer closes before a whole header arrives,
                // which ends the loop as a clean close.
                while (ReadFully(header, HeaderSize))
                {
                    // The size includes the 8 header bytes, so a chunk with a 20-byte body has
                    // size 28.
                    int size = BitConverter.ToInt32(header, 4);

                    // Below 8 cannot hold a header, and negative sizes fail here too. The upper
                    // bound starts as the server's own limit and is lowered once the Hello is
                    // processed.
                    if (size < HeaderSize || size > ReceiveBufferSize)
                    {
                        m_sink.OnReceiveError(this, new StatusCode(StatusCodes.BadTcpMessageTooLarge, "The chunk size {0} is outside 8..{1}.", size, ReceiveBufferSize));
                        return;
                    }

                    // The chunk keeps its header so the sink sees the message type; the decoder
                    // skips the first 8 bytes.
                    byte[] chunk = new byte[size];
                    Buffer.BlockCopy(header, 0, chunk, 0, HeaderSize);

                    // A peer that closes partway through a chunk drops that chunk and is reported
                    // as a clean close.
                    if (!ReadFully(new ArraySegment<byte>(chunk, HeaderSize, size - HeaderSize))) break;

                    m_sink.OnMessageReceived(this, new ArraySegment<byte>(chunk));
                }

                // Reached only when Receive returned 0, that is, when the peer ended the
                // connection.
                m_sink.OnReceiveError(this, new StatusCode(StatusCodes.BadConnectionClosed));
            }
            catch (Exception e)
            {
                // Closing the socket from another thread makes Receive throw, so a local close
                // also lands here.
                m_sink.OnReceiveError(this, new StatusCode(e, StatusCodes.BadCommunicationError, e.Message));
            }
        }

        private bool ReadFully(byte[] buffer, int count)
        {
            return ReadFully(new ArraySegment<byte>(buffer, 0, count));
        }

        private bool ReadFully(ArraySegment<byte> buffer)
        {
            int offset = 0;

            while (offset < buffer.Count)
            {
                int read = m_socket.Receive(buffer.Array, buffer.Offset + offset, buffer.Count - offset, SocketFlags.None);
                // Receive returns 0 only when the peer has shut down its sending side.
                if (read == 0) return false;
                offset += read;
            }

            return true;
        }

        private readonly IMessageSink m_sink;
        private readonly Socket m_socket;
        private readonly object m_lock = new object();
    }

    /// <summary>
    /// The state a UA TCP channel shares between its two ends: its id, its state and the
    /// negotiated buffer sizes.
    /// </summary>
    public abstract class TcpChannel : IMessageSink, IDisposable
    {
        protected TcpChannel(uint channelId)
        {
            ChannelId = channelId;
            // A channel starts Closed; the server end moves to Connecting in Start.
            State = TcpChannelState.Closed;
        }

        public uint ChannelId { get; private set; }

        public TcpChannelState State { get; private set; }

        public uint ReceiveBufferSize { get; protected set; }

        public uint SendBufferSize { get; protected set; }

        public uint MaxMessageSize { get; protected set; }

        public uint MaxChunkCount { get; protected set; }

        public event TcpChannelStateEventHandler StateChanged;

        protected void SetState(TcpChannelState state, Diagnostics error)
        {
            State = state;
            // The handler is copied first so an unsubscribe between the check and the call cannot
            // leave it null. It is raised on the caller's thread, often the read thread.
            TcpChannelStateEventHandler handler = StateChanged;
            if (handler != null) handler(this, state, error);
        }

        public abstract void OnMessageReceived(TcpMessageSocket source, ArraySegment<byte> message);

        public abstract void OnReceiveError(TcpMessageSocket source, StatusCode result);

        public abstract void Dispose();

        /// <summary>A chunk: the message type, 'F' and the size, then the body.</summary>
        protected static byte[] Chunk(string messageType, byte[] body)
        {
            byte[] chunk = new byte[TcpMessageSocket.HeaderSize + body.Length];
            // Only the first three characters of messageType are written, so it must have at least
            // three.
            Encoding.ASCII.GetBytes(messageType, 0, 3, chunk, 0);
            // 'F' marks the final, and here only, chunk of a message.
            chunk[3] = (byte)'F';
            // The size counts header and body: an Acknowledge with a 20-byte body gives 28.
            BitConverter.GetBytes(chunk.Length).CopyTo(chunk, 4);
            body.CopyTo(chunk, TcpMessageSocket.HeaderSize);
            return chunk;
        }
    }

    /// <summary>
    /// The server end of a UA TCP connection. It answers the client's Hello with an Acknowledge
    /// that carries the negotiated buffer sizes (Part 6, 7.1.2.3 and 7.1.2.4). The folder holds no
    /// secure channel layer, so an OpenSecureChannel is refused with an Error message, as is any
    /// message that does not follow the protocol.
    /// </summary>
    public class TcpServerChannel : TcpChannel
    {
        public const uint ProtocolVersion = 0;
        /// <summary>
        /// A Hello that offers a smaller receive or send buffer is rejected.
        /// </summary>
        public const uint MinBufferSize = 8192;
        public const int MaxEndpointUrlLength = 4096;

        public TcpServerChannel(uint channelId, Socket socket, uint receiveBufferSize, uint sendBufferSize, uint maxMessageSize, uint maxChunkCount) : base(channelId)
        {
            m_receiveBufferSize = receiveBufferSize;
            m_sendBufferSize = sendBufferSize;
            m_maxMessageSize = maxMessageSize;
            m_maxChunkCount = maxChunkCount;
            // Until the Hello is processed, the read loop accepts chunks up to the server's own
            // receive size.
            m_socket = new TcpMessageSocket(this, socket, (int)receiveBufferSize);
        }

        /// <summary>The endpoint URL that the client's Hello named.</summary>
        public string EndpointUrl { get; private set; }

        /// <summary>Raised once the channel has closed (after an error or when the client left).</summary>
        public event EventHandler Closed;

        public void Start()
        {
            SetState(TcpChannelState.Connecting, null);
            m_socket.Start();
        }

        public override void OnMessageReceived(TcpMessageSocket source, ArraySegment<byte> message)
        {
            string messageType = Encoding.ASCII.GetString(message.Array, message.Offset, 3);
            BinaryDecoder decoder = new BinaryDecoder(message.Array, message.Offset + TcpMessageSocket.HeaderSize, message.Count - TcpMessageSocket.HeaderSize, new MessageContext());

            try
            {
                // The first message must be a Hello; after it the state is Opening, so a second
                // Hello falls through to the refusals below.
                if (State == TcpChannelState.Connecting)
                {
                    if (messageType != "HEL") throw new StatusException(StatusCodes.BadTcpMessageTypeInvalid, "Expected a Hello message, received '{0}'.", messageType);
                    ProcessHello(decoder);
                    return;
                }

                if (messageType == "OPN") throw new StatusException(StatusCodes.BadSecurityPolicyRejected, "The server cannot open secure channels.");
                // A close request ends the channel without an Error message.
                if (messageType == "CLO") { Shutdown(null); return; }

                throw new StatusException(StatusCodes.BadTcpMessageTypeInvalid, "Unexpected message '{0}' on a channel without a secure channel.", messageType);
            }
            catch (Exception e)
            {
                // Every failure, decode errors included, sends an Error message and then closes
                // the channel.
                StatusCode error = new StatusCode(e, StatusCodes.BadTcpInternalError, e.Message);
                SendError(error);
                Shutdown(error.Diagnostics);
            }
        }

        public override void OnReceiveError(TcpMessageSocket source, StatusCode result)
        {
            // A peer that has already left gets no Error message.
            if (result.Code != StatusCodes.BadConnectionClosed) SendError(result);
            Shutdown(result.Diagnostics);
        }

        public override void Dispose()
        {
            Shutdown(null);
        }

        /// <summary>Checks the Hello and answers with the sizes both ends can use.</summary>
        private void ProcessHello(BinaryDecoder decoder)
        {
            uint protocolVersion = decoder.ReadUInt32(null);
            uint clientReceive = decoder.ReadUInt32(null);
            uint clientSend = decoder.ReadUInt32(null);
            uint clientMaxMessage = decoder.ReadUInt32(null);
            uint clientMaxChunks = decoder.ReadUInt32(null);
            string endpointUrl = decoder.ReadString(null);

            // A null endpoint URL is accepted and stored as null.
            if (endpointUrl != null && endpointUrl.Length > MaxEndpointUrlLength) throw new StatusException(StatusCodes.BadTcpEndpointUrlInvalid, "The endpoint URL is longer than {0} characters.", MaxEndpointUrlLength);
            if (clientReceive < MinBufferSize || clientSend < MinBufferSize) throw new StatusException(StatusCodes.BadConnectionRejected, "The buffer sizes must be at least {0} bytes.", MinBufferSize);
            if (protocolVersion < ProtocolVersion) throw new StatusException(StatusCodes.BadProtocolVersionUnsupported, "Protocol version {0} is not supported.", protocolVersion);

            EndpointUrl = endpointUrl;
            // The server never sends chunks larger than the client can receive: client 8192 and
            // server 65535 give 8192.
            SendBufferSize = Math.Min(clientReceive, m_sendBufferSize);
            ReceiveBufferSize = Math.Min(clientSend, m_receiveBufferSize);
            // Zero means no limit, so if either side is 0 the other side's value wins; otherwise
            // the smaller one does. Client 0 and server 4 MiB give 4 MiB; client 1 MiB and server
            // 4 MiB give 1 MiB; both 0 give 0.
            MaxMessageSize = clientMaxMessage == 0 || m_maxMessageSize == 0 ? Math.Max(clientMaxMessage, m_maxMessageSize) : Math.Min(clientMaxMessage, m_maxMessageSize);
            MaxChunkCount = clientMaxChunks == 0 || m_maxChunkCount == 0 ? Math.Max(clientMaxChunks, m_maxChunkCount) : Math.Min(clientMaxChunks, m_maxChunkCount);
            // From now on, chunks larger than the negotiated receive size end the connection.
            m_socket.ReceiveBufferSize = (int)ReceiveBufferSize;

            BinaryEncoder encoder = new BinaryEncoder(new MessageContext());
            // The five fields of the Acknowledge in the order the client reads them; the body is
            // 20 bytes.
            encoder.WriteUInt32(null, ProtocolVersion);
            encoder.WriteUInt32(null, ReceiveBufferSize);
            encoder.WriteUInt32(null, SendBufferSize);
            encoder.WriteUInt32(null, MaxMessageSize);
            encoder.WriteUInt32(null, MaxChunkCount);
            m_socket.Send(Chunk("ACK", encoder.CloseAndReturnBuffer()));
            // The state changes only after the Acknowledge has been sent.
            SetState(TcpChannelState.Opening, null);
        }

        private void SendError(StatusCode error)
        {
            // The peer may already be gone, so send failures are ignored; the channel closes
            // either way.
            try
            {
                BinaryEncoder encoder = new BinaryEncoder(new MessageContext());
                encoder.WriteUInt32(null, error.Code);
                encoder.WriteString(null, error.Message);
                m_socket.Send(Chunk("ERR", encoder.CloseAndReturnBuffer()));
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }

        private void Shutdown(Diagnostics error)
        {
            // The read thread and Dispose can both get here. The exchange lets only the first
            // caller continue, so the events fire once.
            if (Interlocked.Exchange(ref m_closed, 1) != 0) return;
            // Both events carry the same error; it is null for a requested close.
            SetState(TcpChannelState.Closing, error);
            m_socket.Close();
            SetState(TcpChannelState.Closed, error);
            EventHandler handler = Closed;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        private readonly TcpMessageSocket m_socket;
        private readonly uint m_receiveBufferSize;
        private readonly uint m_sendBufferSize;
        private readonly uint m_maxMessageSize;
        private readonly uint m_maxChunkCount;
        private int m_closed;
    }

    /// <summary>
    /// Listens for UA TCP connections on the base address of a group of opc.tcp endpoints and
    /// gives each connection a TcpServerChannel. A host name of localhost is bound to the
    /// loopback address only.
    /// </summary>
    public class UaTcpChannelListener : ITransportListener
    {
        public UaTcpChannelListener(ApplicationThreadPool threadPool)
        {
            m_threadPool = threadPool;
        }

        /// <summary>The channels that are open now.</summary>
        public IList<TcpServerChannel> Channels { get { lock (m_channels) return new List<TcpServerChannel>(m_channels); } }

        /// <summary>The address and port the listener is bound to.</summary>
        public IPEndPoint LocalEndpoint { get { return m_listener != null ? (IPEndPoint)m_listener.LocalEndpoint : null; } }

        public void Open(Uri baseAddress, TransportListenerSettings settings, ITransportListenerCallback callback)
        {
            if (baseAddress == null) throw new ArgumentNullException("baseAddress");
            if (baseAddress.Scheme != "opc.tcp") throw new StatusException(StatusCodes.BadTcpEndpointUrlInvalid, "Not an opc.tcp URL: {0}", baseAddress);

            m_settings = settings;
            m_callback = callback;
            // With no configuration, or a count of 0, at most 100 channels are open at a time.
            m_maxChannels = settings != null && settings.Configuration != null && settings.Configuration.MaxSecureChannelCount > 0 ? (int)settings.Configuration.MaxSecureChannelCount : 100;

            IPAddress address;
            // Loopback or localhost binds to the IPv4 loopback only. Any other host is used as an
            // address literal or resolved by DNS, and the first address returned is taken.
            if (baseAddress.IsLoopback || String.Equals(baseAddress.Host, "localhost", StringComparison.OrdinalIgnoreCase)) address = IPAddress.Loopback;
            else if (!IPAddress.TryParse(baseAddress.Host, out address)) address = Dns.GetHostAddresses(baseAddress.Host)[0];

            // Uri reports -1 for opc.tcp URLs with no port, so 4840 is used.
            m_listener = new TcpListener(address, baseAddress.Port < 0 ? 4840 : baseAddress.Port);
            m_listener.Start();
            m_listener.BeginAcceptSocket(OnAccept, null);
        }

        public void Close()
        {
            // Clearing the field first makes Close run its body once and tells OnAccept to stop
            // accepting.
            TcpListener listener = Interlocked.Exchange(ref m_listener, null);
            if (listener != null) listener.Stop();
            // The property returns a copy, so Closed handlers that remove channels during Dispose
            // do not disturb the loop.
            foreach (TcpServerChannel channel in Channels) channel.Dispose();
        }

        public void Dispose() { Close(); }

        private void OnAccept(IAsyncResult result)
        {
            TcpListener listener = m_listener;
            // The listener has been closed; no further accept is posted.
            if (listener == null) return;

            Socket socket;

            try
            {
                socket = listener.EndAcceptSocket(result);
            }
            catch (ObjectDisposedException)
            {
                // The listener was stopped while this accept was pending.
                return;
            }
            catch (SocketException)
            {
                // A failed accept on one connection does not stop the listener.
                listener.BeginAcceptSocket(OnAccept, null);
                return;
            }

            // The next accept is posted before this connection is set up, so a slow setup does not
            // hold up other clients.
            listener.BeginAcceptSocket(OnAccept, null);

            // Ids count up from 1. Every channel offers 65535-byte buffers, a 4 MiB message limit
            // and no chunk limit (0).
            TcpServerChannel channel = new TcpServerChannel((uint)Interlocked.Increment(ref m_lastChannelId), socket, 65535, 65535, 4 * 1024 * 1024, 0);

            lock (m_channels)
            {
                // Above the limit the socket is closed at once, and the channel is never started.
                if (m_channels.Count >= m_maxChannels)
                {
                    socket.Close();
                    return;
                }

                m_channels.Add(channel);
            }

            // The handler is attached before Start, so a channel that closes at any time after
            // starting is removed from the list.
            channel.Closed += (sender, e) => { lock (m_channels) m_channels.Remove((TcpServerChannel)sender); };
            channel.Start();
        }

        private readonly ApplicationThreadPool m_threadPool;
        private readonly List<TcpServerChannel> m_channels = new List<TcpServerChannel>();
        private TransportListenerSettings m_settings;
        private ITransportListenerCallback m_callback;
        private TcpListener m_listener;
        private int m_maxChannels;
        private int m_lastChannelId;
    }
}
