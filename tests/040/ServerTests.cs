using System;
using System.Net;
using System.Net.Sockets;
using Examples.UaBase;
using NormeTra.UaBase;
using Xunit;

namespace Tests.UaBase
{
    public class ServerTests
    {
        [Fact]
        public void ServerDoesNotStartWithoutTheProductKeyOfItsLicence()
        {
            // the licence lookup in the constructor needs the product's key, which the sources do not hold.
            Assert.ThrowsAny<Exception>(() => new ServerBase());
        }

        [Fact]
        public void HelloIsAcknowledgedWithTheNegotiatedSizes()
        {
            string type;
            BinaryDecoder ack = Exchange(HelloVerb.Hello(65536, 16384, 0, 16, "opc.tcp://localhost"), out type);

            Assert.Equal("ACK", type);
            // The ACK fields are protocol version, receive buffer, send buffer, max message size
            // and max chunk count. The 65536 offered comes back as 65535, and the 0 comes back as
            // 4 MiB.
            Assert.Equal(new uint[] { 0, 16384, 65535, 4 * 1024 * 1024, 16 }, new[] { ack.ReadUInt32(null), ack.ReadUInt32(null), ack.ReadUInt32(null), ack.ReadUInt32(null), ack.ReadUInt32(null) });
        }

        [Fact]
        public void TruncatedHelloGetsAnErrorAndTheConnectionCloses()
        {
            string type;
            // Four zero bytes are too short for a Hello. The server answers ERR and then closes
            // the socket.
            BinaryDecoder err = Exchange(new byte[4], out type, closed => Assert.True(closed));

            Assert.Equal("ERR", type);
            Assert.Equal(StatusCodes.BadTcpInternalError, err.ReadUInt32(null));
        }

        /// <summary>Opens the listener on a free loopback port, sends the Hello and returns the answer.</summary>
        private static BinaryDecoder Exchange(byte[] helloBody, out string type, Action<bool> afterAnswer = null)
        {
            // Binding to port 0 makes the OS pick a free port. The probe is stopped so that the
            // listener can take that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            using (ApplicationThreadPool threadPool = new ApplicationThreadPool(1, 100))
            using (UaTcpChannelListener listener = HelloVerb.Listen(ServerVerb.NewApplication(port), threadPool))
            using (Socket client = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
            {
                Assert.Equal(new IPEndPoint(IPAddress.Loopback, port), listener.LocalEndpoint);
                client.Connect(listener.LocalEndpoint);
                BinaryDecoder answer = HelloVerb.Exchange(client, helloBody, out type);
                // Receive returns 0 only when the peer has closed the connection.
                if (afterAnswer != null) afterAnswer(client.Receive(new byte[1]) == 0);
                return answer;
            }
        }
    }
}
