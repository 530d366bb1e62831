using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using NormeTra.UaBase;
using NormeTra.UaSchema;

namespace Examples.UaBase
{
    /// <summary>
    /// Opens the UA TCP listener that ServerBase.Start opens for an opc.tcp endpoint (the server itself
    /// stays behind its licence check), connects a client socket on 127.0.0.1, sends a Hello and prints
    /// the Acknowledge, or the Error that a truncated Hello gets; then closes the listener.
    /// </summary>
    public class HelloVerb : IVerb
    {
        public string Name { get { return "hello"; } }
        public string Usage { get { return "<port> [short]   open the UA TCP listener of opc.tcp://localhost:<port>, send a Hello (short: a truncated one), print the answer"; } }

        public int Run(string[] args)
        {
            if (args.Length < 1) { Console.Error.WriteLine(Usage); return 1; }

            using (ApplicationThreadPool threadPool = new ApplicationThreadPool(1, 100))
            using (UaTcpChannelListener listener = Listen(ServerVerb.NewApplication(Int32.Parse(args[0])), threadPool))
            using (Socket client = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
            {
                Console.WriteLine("listening on " + listener.LocalEndpoint);
                client.Connect(listener.LocalEndpoint);
                bool truncated = args.Length > 1 && args[1] == "short";
                string type;
                BinaryDecoder answer = Exchange(client, truncated ? new byte[4] : Hello(65536, 65536, 0, 0, "opc.tcp://localhost:" + listener.LocalEndpoint.Port), out type);

                if (type == "ACK")
                    Console.WriteLine("ACK version {0} receive buffer {1} send buffer {2} max message {3} max chunks {4}, channels open: {5}", answer.ReadUInt32(null), answer.ReadUInt32(null), answer.ReadUInt32(null), answer.ReadUInt32(null), answer.ReadUInt32(null), listener.Channels.Count);
                else
                    Console.WriteLine("{0} {1}: {2}, connection closed by the server: {3}", type, StatusCodes.GetBrowseName(answer.ReadUInt32(null)), answer.ReadString(null), client.Receive(new byte[1]) == 0);
            }

            Console.WriteLine("listener closed");
            return 0;
        }

        /// <summary>The listener that ServerBase creates for the group of the application's first opc.tcp endpoint, opened.</summary>
        public static UaTcpChannelListener Listen(ApplicationInstance application, ApplicationThreadPool threadPool)
        {
            EndpointDescriptionCollection endpoints = new EndpointDescriptionCollection();
            endpoints.Add(application.Endpoints[0]);
            TransportListenerSettings settings = new TransportListenerSettings();
            settings.Descriptions = endpoints;
            settings.Configuration = (EndpointConfiguration)application.DefaultEndpointConfiguration.Clone();
            settings.CertificateValidator = application.CertificateValidator;

            UaTcpChannelListener listener = new UaTcpChannelListener(threadPool);
            listener.Open(new UriBuilder(endpoints[0].EndpointUrl).Uri, settings, null);
            return listener;
        }

        /// <summary>The body of a Hello message (OPC UA Part 6, 7.1.2.3) with protocol version 0.</summary>
        public static byte[] Hello(uint receiveBufferSize, uint sendBufferSize, uint maxMessageSize, uint maxChunkCount, string endpointUrl)
        {
            BinaryEncoder encoder = new BinaryEncoder(new MessageContext());
            encoder.WriteUInt32(null, 0);
            encoder.WriteUInt32(null, receiveBufferSize);
            encoder.WriteUInt32(null, sendBufferSize);
            encoder.WriteUInt32(null, maxMessageSize);
            encoder.WriteUInt32(null, maxChunkCount);
            encoder.WriteString(null, endpointUrl);
            return encoder.CloseAndReturnBuffer();
        }

        /// <summary>Sends a HEL chunk with the body and returns the type of the answer and a decoder on its body.</summary>
        public static BinaryDecoder Exchange(Socket client, byte[] helloBody, out string type)
        {
            byte[] chunk = new byte[8 + helloBody.Length];
            Encoding.ASCII.GetBytes("HELF", 0, 4, chunk, 0);
            BitConverter.GetBytes(chunk.Length).CopyTo(chunk, 4);
            helloBody.CopyTo(chunk, 8);
            client.Send(chunk);

            byte[] header = Receive(client, 8);
            type = Encoding.ASCII.GetString(header, 0, 3);
            return new BinaryDecoder(Receive(client, BitConverter.ToInt32(header, 4) - 8), new MessageContext());
        }

        private static byte[] Receive(Socket client, int count)
        {
            byte[] buffer = new byte[count];
            for (int offset = 0, read; offset < count; offset += read)
                if ((read = client.Receive(buffer, offset, count - offset, SocketFlags.None)) == 0) throw new SocketException((int)SocketError.ConnectionReset);
            return buffer;
        }
    }
}
