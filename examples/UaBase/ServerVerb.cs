using System;
using NormeTra.UaBase;

namespace Examples.UaBase
{
    /// <summary>Starts an OPC UA server endpoint on the loopback address and stops it.</summary>
    public class ServerVerb : IVerb
    {
        public string Name { get { return "server"; } }
        public string Usage { get { return "<port>   start a server with the endpoint opc.tcp://localhost:<port> (127.0.0.1) and stop it"; } }

        public int Run(string[] args)
        {
            if (args.Length < 1) { Console.Error.WriteLine(Usage); return 1; }

            try
            {
                using (ServerBase server = new ServerBase())
                {
                    server.Start(NewApplication(Int32.Parse(args[0])));
                    Console.WriteLine("started: " + server.ServerError);
                    server.Stop();
                    Console.WriteLine("stopped");
                }

                return 0;
            }
            catch (Exception e)
            {
                Console.WriteLine("the server refused to start: " + e.GetType().Name + ": " + e.Message);
                return 2;
            }
        }

        /// <summary>An application with one opc.tcp endpoint on localhost without security.</summary>
        public static ApplicationInstance NewApplication(int port)
        {
            ApplicationInstance application = new ApplicationInstance() { ApplicationName = "Example Server", ApplicationUri = "urn:localhost:Example_Server", ProductUri = "urn:example" };
            application.Endpoints.Add(new EndpointDescription()
            {
                EndpointUrl = "opc.tcp://localhost:" + port,
                TransportProfileUri = TransportProfiles.UaTcpTransport,
                SecurityMode = MessageSecurityMode.None,
                SecurityPolicyUri = SecurityPolicies.None
            });
            return application;
        }
    }
}
